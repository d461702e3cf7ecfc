/*
 * Window for editing package sources. The list shows the view model's sources, while the selection
 * and the name and source text boxes are bound two ways: typing updates the view model, and the
 * view model can fill the boxes. The add, update and remove buttons run its commands.
 */
using Avalonia.ReactiveUI;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using System.Reactive.Disposables;

namespace Studio.Views.ProjectScreen.Tools.DependencyManager;

public partial class NugetSourceManagerView : ReactiveWindow<NugetSourceManagerViewModel>
{
    public NugetSourceManagerView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Sources, v => v.lbSources.ItemsSource)
                .DisposeWith(d);
            // Two-way, so a selection made in the view model shows in the list and a click updates
            // the view model.
            this.Bind(ViewModel, vm => vm.SelectedSource, v => v.lbSources.SelectedItem)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.Name, v => v.tbName.Text)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.Source, v => v.tbSource.Text)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.Add, v => v.btnAdd)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.Update, v => v.btnUpdate)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.Remove, v => v.btnRemove)
                .DisposeWith(d);
        });
    }
}
