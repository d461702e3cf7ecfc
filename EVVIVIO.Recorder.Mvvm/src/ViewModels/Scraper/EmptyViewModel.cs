/*
 * View model for the empty scraper state, with a no-op start command and a reactive flag for the
 * desktop visual provider.
 */
using System.Reactive;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;

public class EmptyViewModel : ReactiveObject
{
    public EmptyViewModel()
    {
        // Executing it does nothing by itself and only signals subscribers.
        StartScrapingCommand = ReactiveCommand.Create(() => { });
    }

    public ReactiveCommand<Unit, Unit> StartScrapingCommand { get; }

    [Reactive]
    public bool IsDesktopVisualProvider
    {
        get;
        set;
    }
}
