/*
 * Modal window that lists the licenses to confirm, with accept and decline bound to the view
 * model's commands. The view model must be set before the window activates, because the close
 * subscription dereferences it. All bindings and that subscription are disposed by WhenActivated.
 */
using Avalonia.ReactiveUI;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Studio.Views.ProjectScreen.Tools.DependencyManager;

public partial class NugetLicenseConfirmView : ReactiveWindow<NugetLicenseConfirmViewModel>
{
    public NugetLicenseConfirmView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.LicenseConfirmModels, v => v.icLicenses.ItemsSource)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.Accept, v => v.btnAccept)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.Decline, v => v.btnDecline)
                .DisposeWith(d);
            // Either answer closes the window; closing it otherwise leaves IsConfirmed false.
            ViewModel!.Accept.Merge(ViewModel.Decline)
                .Subscribe(_ => Close())
                .DisposeWith(d);
        });
    }
}
