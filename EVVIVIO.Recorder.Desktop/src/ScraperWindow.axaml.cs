using System.Reactive;
using System.Reactive.Disposables;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using EVVIVIO.Recorder.Desktop.Localization;
using EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;
using ReactiveUI;

namespace EVVIVIO.Recorder.Desktop;

/// <summary>
/// The scraper's window: the provider choice until a structure is picked, then the result. It
/// shows the selection hint, the error window and closes itself when the view model asks.
/// </summary>
public partial class ScraperWindow : ReactiveWindow<ScraperViewModel>
{
    private ErrorMessageWindow? _errorWindow;

    public ScraperWindow()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.EmptyViewModel, v => v.emptyView.ViewModel).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ScrapingResultViewModel, v => v.resultView.ViewModel).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsSelectedXpathSettingsIsNotEmpty, v => v.emptyView.IsVisible, x => !x).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsSelectedXpathSettingsIsNotEmpty, v => v.resultView.IsVisible).DisposeWith(d);

            ViewModel!.ShowSelectionWindowInteraction.RegisterHandler(ShowSelectionWindow).DisposeWith(d);
            ViewModel.ShowErrorInteraction.RegisterHandler(ShowError).DisposeWith(d);
            // Complete runs on a pool thread: the error window is closed on the UI thread.
            ViewModel.CloseErrorInteraction.RegisterHandler(context =>
            {
                Dispatcher.UIThread.Invoke(() =>
                {
                    _errorWindow?.Close();
                    _errorWindow = null;
                });
                context.SetOutput(Unit.Default);
            }).DisposeWith(d);
            ViewModel.CloseWindow.RegisterHandler(context =>
            {
                context.SetOutput(Unit.Default);
                Close();
            }).DisposeWith(d);

            // A studio that can't be reached is an error to show, not a crash.
            ViewModel.CompleteCommand.ThrownExceptions
                .Subscribe(ex => ViewModel.ErrorMessage = (UI.ScraperWindow_Complete_ErrorMessage, ex.Message))
                .DisposeWith(d);
        });
    }

    private void ShowSelectionWindow(IInteractionContext<SelectionViewModel, IDisposable> context)
    {
        var window = new SelectionWindow { ViewModel = context.Input };
        window.Show(this);

        context.SetOutput(Disposable.Create(() =>
        {
            context.Input.ShowSelectColumnToolTip = false;
            window.Close();
        }));
    }

    private void ShowError(IInteractionContext<(string TextBlock, string Reason)?, Unit> context)
    {
        Dispatcher.UIThread.Invoke(() =>
        {
            _errorWindow?.Close();
            _errorWindow = new ErrorMessageWindow();
            _errorWindow.errorTitle.Text = context.Input?.TextBlock;
            _errorWindow.errorDescription.Text = context.Input?.Reason;
            _errorWindow.Show(this);
        });

        context.SetOutput(Unit.Default);
    }
}
