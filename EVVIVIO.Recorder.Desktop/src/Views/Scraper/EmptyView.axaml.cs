/*
 * Connects the scraper's empty-state view to its view model. On each activation, it binds the
 * start button to the scraping command and two-way binds the desktop radio button, then disposes
 * both bindings on deactivation.
 */
using System.Reactive.Disposables;
using Avalonia.ReactiveUI;
using EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;
using ReactiveUI;

namespace EVVIVIO.Recorder.Desktop.Views.Scraper;

public partial class EmptyView : ReactiveUserControl<EmptyViewModel>
{
    public EmptyView()
    {
        // Must run before activation, since it fills the control fields that the bindings target.
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.BindCommand(ViewModel, vm => vm.StartScrapingCommand, v => v.startScrapping).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.IsDesktopVisualProvider, v => v.desktopRadioButton.IsChecked).DisposeWith(d);
        });
    }
}
