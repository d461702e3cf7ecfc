using System.Collections.ObjectModel;
using System.Data;
using System.Reactive;
using System.Reactive.Linq;
using System.Xml.Serialization;
using BR.XPath;
using EVVIVIO.Recorder.Mvvm.Localization;
using EVVIVIO.Recorder.Options;
using EVVIVIO.Recorder.Picker;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using VALVINOR.Recorder;

namespace EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;

/// <summary>
/// The scraped table and its columns. The buttons' commands only signal; the scraper view model
/// subscribes to them.
/// </summary>
public sealed class ScrapingResultViewModel : ActivatableViewModel
{
    private readonly IRecorderApplicationOptions _applicationOptions;
    private CancellationTokenSource _scrapingCancellation = new();

    public ScrapingResultViewModel(IRecorderApplicationOptions applicationOptions)
    {
        _applicationOptions = applicationOptions;

        RestartSelectionCommand = ReactiveCommand.Create(() => { });
        CloseCommand = ReactiveCommand.Create(() => { });
        SelectColumnCommand = ReactiveCommand.Create(() => { });
        SelectNextPageElementCommand = ReactiveCommand.Create(() => { });
        ShowDataTableCommand = ReactiveCommand.Create(() => { });
        CompleteCommand = ReactiveCommand.Create(GetXmlString);
        ScrapDataCommand = ReactiveCommand.CreateFromTask(ScrapDataAsync);

        // A finished scrape shows its table; a failed one leaves its error shown.
        ScrapDataCommand.Where(_ => ErrorMessage is null).InvokeCommand(ShowDataTableCommand);
    }

    /// <summary>
    /// The column settings; the scraper view model sets its own collection here.
    /// </summary>
    public ObservableCollection<XPathSettings> XpathSettings { get; set; }

    [Reactive]
    public IElementPicker ElementPicker { get; set; }

    [Reactive]
    public RecorderOrPickerMode CurrentPickerMode { get; set; }

    [Reactive]
    public XPathSettings? NextPageElementXPathSettings { get; set; }

    [Reactive]
    public bool UseFirstRowAsHeader { get; set; }

    [Reactive]
    public bool UseVerticalScroll { get; set; }

    [Reactive]
    public bool UseHorizontalScroll { get; set; }

    [Reactive]
    public (string TextBlock, string Reason)? ErrorMessage { get; set; }

    /// <summary>
    /// The last scrape: one column per column setting, in the same order.
    /// </summary>
    [Reactive]
    public DataTable? DataTable { get; set; }

    [Reactive]
    public IReadOnlyList<ColumnSettingsViewModel> Columns { get; set; } = Array.Empty<ColumnSettingsViewModel>();

    /// <summary>
    ///     Interaction with the XPath editor of a column's nodes.
    /// </summary>
    public Interaction<IReadOnlyList<XPathNodeViewModel>, Unit> ShowXPathEditorInteraction { get; } = new();

    public ReactiveCommand<Unit, Unit> ScrapDataCommand { get; }

    public ReactiveCommand<Unit, Unit> ShowDataTableCommand { get; }

    public ReactiveCommand<Unit, Unit> RestartSelectionCommand { get; }

    public ReactiveCommand<Unit, Unit> CloseCommand { get; }

    public ReactiveCommand<Unit, Unit> SelectColumnCommand { get; }

    public ReactiveCommand<Unit, Unit> SelectNextPageElementCommand { get; }

    /// <summary>
    /// Gives the column settings as XML, empty when there is none.
    /// </summary>
    public ReactiveCommand<Unit, string> CompleteCommand { get; }

    /// <summary>
    /// Cancels a running scrape and waits until it has stopped.
    /// </summary>
    public async Task CancelScraping()
    {
        _scrapingCancellation.Cancel();
        await ScrapDataCommand.IsExecuting.Where(x => !x).FirstAsync();
    }

    // Without a command token the scrape starts on the caller's (UI) thread.
    private async Task ScrapDataAsync()
    {
        _scrapingCancellation = new CancellationTokenSource();
        var token = _scrapingCancellation.Token;
        ErrorMessage = null;

        try
        {
            var table = new DataTable();
            foreach (var settings in XpathSettings)
            {
                var values = await ElementPicker.GetValuesAsync(settings, token);
                var column = table.Columns.Add(string.Format(Resources.ScrapingResult_ColumnName_Format, table.Columns.Count + 1));

                for (var i = 0; i < values.Count; i++)
                {
                    if (i == table.Rows.Count)
                        table.Rows.Add(table.NewRow());

                    table.Rows[i][column] = values[i];
                }
            }

            DataTable = table;
            Columns = XpathSettings.Select((settings, i) => CreateColumn(table.Columns[i], settings)).ToList();
        }
        catch when (token.IsCancellationRequested)
        {

        }
        catch (Exception ex)
        {
            ErrorMessage = (Resources.ScrapingResult_ScrapData_ErrorMessage, ex.Message);
        }
    }

    private ColumnSettingsViewModel CreateColumn(DataColumn dataColumn, XPathSettings settings)
    {
        var column = new ColumnSettingsViewModel(dataColumn, settings);

        column.DeleteCommand
            .Do(_ => XpathSettings.Remove(settings))
            .InvokeCommand(ScrapDataCommand);

        // The editor changes the settings in place; the column is scraped again, on the UI thread,
        // after it closes.
        column.EditCommand
            .SelectMany(_ => ShowXPathEditorInteraction.Handle(
                settings.Nodes.Select(node => new XPathNodeViewModel(node, _applicationOptions)).ToList()))
            .ObserveOn(RxApp.MainThreadScheduler)
            .InvokeCommand(ScrapDataCommand);

        return column;
    }

    private string GetXmlString()
    {
        if (XpathSettings is null || XpathSettings.Count == 0)
            return string.Empty;

        using var writer = new StringWriter();
        new XmlSerializer(typeof(List<XPathSettings>)).Serialize(writer, XpathSettings.ToList());
        return writer.ToString();
    }
}
