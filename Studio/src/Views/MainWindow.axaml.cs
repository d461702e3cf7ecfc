/*
 * Main window of the studio. While active, it shows the view model's title, status and steps, and
 * keeps the step selection in step with the view model both ways. It runs the dependency command
 * from its button and answers the view model's request to show the dependency manager. Every
 * binding is disposed when WhenActivated ends.
 */
using Avalonia.ReactiveUI;
using ReactiveUI;
using Studio.ViewModels;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using Studio.Views.ProjectScreen.Tools.DependencyManager;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;

namespace Studio.Views;

public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
{
    public MainWindow()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Title, v => v.Title)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Status, v => v.tbStatus.Text)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Steps, v => v.StepsList.ItemsSource)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.SelectedStep, v => v.StepsList.SelectedItem)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.ShowDependencyManager, v => v.btnDependencies)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.ShowDependencyManagerInteraction, ShowDependencyManagerAsync)
                .DisposeWith(d);
        });
    }

    /// <summary>
    /// Opens the dependency manager for the view model passed as input, modal to this window. The
    /// output is set only after the await, so the view model's interaction call stays pending while
    /// the dialog is open.
    /// </summary>
    private async Task ShowDependencyManagerAsync(InteractionContext<NugetManagerViewModel, Unit> context)
    {
        // The interaction completes when the dependency manager is closed.
        await new NugetManagerView { ViewModel = context.Input }.ShowDialog(this);
        context.SetOutput(Unit.Default);
    }
}
