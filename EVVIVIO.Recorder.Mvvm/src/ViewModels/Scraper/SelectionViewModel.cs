using System.Reactive;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;

/// <summary>
/// The hint shown while the user picks an element.
/// </summary>
public class SelectionViewModel : ReactiveObject
{
    public SelectionViewModel()
    {
        // The command only signals; the scraper cancels the running pick.
        CancelSelection = ReactiveCommand.Create(() => { });
    }

    public ReactiveCommand<Unit, Unit> CancelSelection { get; }

    /// <summary>
    /// True while a column is picked: the hint asks for two elements.
    /// </summary>
    [Reactive]
    public bool ShowSelectColumnToolTip { get; set; }
}
