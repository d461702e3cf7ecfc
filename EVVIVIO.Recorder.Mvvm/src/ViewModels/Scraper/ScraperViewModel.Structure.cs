using BR.XPath;
using EVVIVIO.Recorder.Mvvm.Localization;
using EVVIVIO.Recorder.Picker;
using VALVINOR.Recorder;

namespace EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;

public sealed partial class ScraperViewModel
{
    /// <summary>
    /// Picks the structure with the node's provider and puts its columns in place of the old ones.
    /// When Ctrl+K cancelled the pick, it goes on with the other provider of the list under a new
    /// cancellation source; Esc or the hint's cancel returns false.
    /// </summary>
    private async Task<bool> SelectStructElementsAsync(
        LinkedListNode<(RecorderOrPickerMode mode, IElementPicker provider)> node,
        CancellationToken cancellationToken)
    {
        var (mode, provider) = node.Value;
        ElementPickResult? result;

        try
        {
            result = await provider.PickElementAsync(_pickOptions, cancellationToken);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            if (!_changeProvider)
                return false;

            _changeProvider = false;
            _cancelationTokenSource = new CancellationTokenSource();

            return await SelectStructElementsAsync(node.Next ?? node.List!.First!, _cancelationTokenSource.Token);
        }

        if (result?.XPathSettings is null)
            throw new InvalidOperationException(Resources.ScrapingResult_ErrorFindXPath_Message);

        IReadOnlyList<XPathSettings> columns = await provider.GetStructureColumnsAsync(result.XPathSettings, cancellationToken);

        _xpathSettings.Clear();
        foreach (var column in columns)
            _xpathSettings.Add(column);

        CurrentPickerMode = mode;
        return true;
    }
}
