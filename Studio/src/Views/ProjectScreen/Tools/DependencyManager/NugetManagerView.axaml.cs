/*
 * Connects a NuGet package manager view model to this window's controls. On activation it binds
 * the package list, search text, package source, version and detail fields, and binds commands to
 * buttons. It also registers handlers for view-model interactions that open message boxes or
 * dialogs on the main thread scheduler. Every binding is added to the activation's disposable, so
 * all of them end together when the window deactivates. Scrolling the package list to its exact
 * bottom runs the view model's NextPage command, and a flag keeps page loads from overlapping.
 */
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using NuGet.Versioning;
using NuGet.Protocol.Core.Types;
using NuGet.Configuration;
using Studio.Localization;
using MsBox.Avalonia.Enums;
using Avalonia.Input;
using Avalonia.Controls;
using Avalonia;
using MsBox.Avalonia;
using System.Reactive.Subjects;

namespace Studio.Views.ProjectScreen.Tools.DependencyManager;

public partial class NugetManagerView : ReactiveWindow<NugetManagerViewModel>
{
    /// <summary>
    /// True while a scroll-triggered page load is awaited. Offset changes that arrive meanwhile are
    /// dropped by the filter in the scroll pipeline, so NextPage is not started again until the
    /// current load finishes.
    /// </summary>
    private bool _isLoadingInProgress;

    public NugetManagerView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.NugetManagerModels, v => v.NugetList.ItemsSource)
            .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.Search, v => v.SearchTextBox.Text)
            .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.SelectedNugetModel, v => v.NugetList.SelectedItem)
            .DisposeWith(d);


            // Each time the PackageSources property is replaced, the new collection is assigned
            // straight to the combo box's items.
            this.WhenAnyValue(v => v.ViewModel.PackageSources)
                .Subscribe(sources => { nugetSourceComboBox.ItemsSource = sources; })
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.SelectedPackageSource, v => v.nugetSourceComboBox.SelectedItem)
            .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.SelectedVersion, v => v.cmbVersions.SelectedItem)
            .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.IsSelectedPackageInstalled, v => v.grInstalled.IsVisible)
            .DisposeWith(d);

            // Maps the boolean to one of two combo items and back. True selects cmbSelectInstall
            // and false selects cmbSelectSearch. In the other direction, only cmbSelectInstall
            // gives true, and any other item, including null, gives false.
            this.Bind(ViewModel, vm => vm.InstalledMode, v => v.cmbSelect.SelectedItem
            , isInstalledMode => isInstalledMode ? cmbSelectInstall : cmbSelectSearch
            , item => item == cmbSelectInstall)
            .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.CanInstallPackage, v => v.btnInstall.IsVisible
            ).DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.CanUpdatePackage, v => v.btnUpdate.IsVisible)
            .DisposeWith(d);
            // False values are filtered out, so a layout pass on the update button is forced only
            // when CanUpdatePackage becomes true.
            this.WhenAnyValue(x => x.ViewModel.CanUpdatePackage)
                .Where(x => x)
                .Subscribe(_ => btnUpdate.UpdateLayout())
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.IsLoading, v => v.busyStatusIndicator.IsBusy)
            .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.LoadingMessage, v => v.busyIndicatorTextBlock.Text)
            .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.CanRetrySearch, v => v.btnRetrySearch.IsVisible)
            .DisposeWith(d);

            this.BindInteraction(ViewModel, vm => vm.ShowErrorInteraction, ShowErrorHandler)
            .DisposeWith(d);

            this.BindInteraction(ViewModel, vm => vm.ConfirmLicensesInteraction, ShowConfirmLicenseWindowHandler)
            .DisposeWith(d);

            this.BindInteraction(ViewModel, vm => vm.SelectVersionInteraction, SelectVersionIndexHandler)
            .DisposeWith(d);

            this.BindInteraction(ViewModel, vm => vm.ErrorDuplicateInstallInteraction, ErrorDuplicateInstallHandler)
            .DisposeWith(d);

            this.BindInteraction(ViewModel, vm => vm.SetSearchFocusInteraction, SetSearchFocusHandler)
            .DisposeWith(d);

            // Install and Update both run the same DownloadPackage command.
            this.BindCommand(ViewModel, vm =>
                vm.DownloadPackage, v => v.btnInstall)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm =>
               vm.DownloadPackage, v => v.btnUpdate)
               .DisposeWith(d);

            this.BindCommand(ViewModel, vm =>
                vm.RemovePackage, v => v.btnRemovePackage)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm =>
               vm.RetrySearch, v => v.btnRetrySearch)
               .DisposeWith(d);

            this.BindCommand(ViewModel, vm =>
               vm.RestorePackages, v => v.nugetRestoreButton)
               .DisposeWith(d);

            this.BindCommand(ViewModel, vm =>
               vm.ShowNugetSourceEditorWindow, v => v.nugetSourceEditorButton)
               .DisposeWith(d);

            this.BindInteraction(ViewModel, vm => vm.ShowNugetSourceEditorInteraction, HandleShowNugetSourceEditorInteractionAsync)
                .DisposeWith(d);

            // Each offset change that passes the flag check starts an async load. The flag is set
            // before the await and cleared in finally, so a failing page load still lets later
            // scrolls trigger loading.
            this.WhenAnyValue(x => x.NugetList.Scroll.Offset)
                .WhereNotNull()
                .Where(_ => !_isLoadingInProgress)
                .SelectMany(offset =>Observable.FromAsync(async () =>
                {
                    _isLoadingInProgress = true;
                    try
                    {
                        await NugetListScrollChangedAsync(offset.Y);
                    }
                    finally
                    {
                        _isLoadingInProgress = false;
                    }
                })).Subscribe().DisposeWith(d);
            // The detail bindings join the same disposable, so they share the activation lifetime
            // of the bindings above.
            BindSelectedDependency(d);
        });

        // Set once from the localized resources, outside activation.
        Title = UIElements.NugetManagerWindow_Title;
    }

    private void BindSelectedDependency(CompositeDisposable d)
    {
        this.OneWayBind(ViewModel, vm => vm.Title, v => v.tbTitle.Text)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.Description, v => v.tbDescription.Text)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.CurrentVersion, v => v.tbVersion.Text)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.Authors, v => v.tbAuthors.Text)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.License, v => v.tbLicense.Text)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.Tags, v => v.tbTags.Text)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.InstalledVersion, v => v.tbInstalledVersion.Text)
            .DisposeWith(d);
        // A null URI is shown as an empty string rather than passed to the link control.
        this.OneWayBind(ViewModel, vm => vm.LicenseUrl, v => v.linkLicense.Url,
            uri => uri?.ToString() ?? string.Empty)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.ProjectUrl, v => v.linkProject.Url,
            uri => uri?.ToString() ?? string.Empty)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.ProjectUrl, v => v.linkProject.Text)
           .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.Versions, v => v.cmbVersions.ItemsSource)
            .DisposeWith(d);
        // The license link block is visible only while LicenseUrl is non-null.
        this.OneWayBind(ViewModel, vm => vm.LicenseUrl, v => v.tbLink.IsVisible,
                uri => uri != null)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.PackageDependencies, v => v.DependenciesTree.ItemsSource)
            .DisposeWith(d);
    }

    /// <summary>
    /// Moves keyboard focus to the search box on the main thread, then completes the interaction
    /// with no value.
    /// </summary>
    private IObservable<Unit> SetSearchFocusHandler(InteractionContext<Unit, Unit> context)
    {
        return Observable.Start(() =>
        {
            SearchTextBox.Focus();
            context.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// Shows the source editor as a modal dialog over this window, with the interaction input as
    /// its view model. The output is set only after the dialog closes, so whatever awaits the
    /// interaction resumes after editing ends.
    /// </summary>
    private async Task HandleShowNugetSourceEditorInteractionAsync(
        InteractionContext<NugetSourceManagerViewModel, Unit> context)
    {
        await new NugetSourceManagerView
        {
            ViewModel = context.Input
        }.ShowDialog(this);

        context.SetOutput(Unit.Default);
    }

    /// <summary>
    /// Asks a yes/no question on the main thread. The output is true only for Yes; any other result
    /// gives false.
    /// </summary>
    private IObservable<Unit> ErrorDuplicateInstallHandler(
        InteractionContext<Unit, bool> context)
    {
        return Observable.StartAsync(async () =>
        {
            var result = await MessageBoxes.ShowAsync(this.GetWindow(),
                UIElements.DependencyManager_Dependency_AlreadyInstall_Message,
                UIElements.DependencyManager_Dependency_AlreadyInstall_Title, ButtonEnum.YesNo, MsBox.Avalonia.Enums.Icon.Question);
            context.SetOutput(result == ButtonResult.Yes);
        }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// Loads the next page only when the list is scrolled exactly to the bottom, which means the
    /// extent equals the offset plus the viewport. Example: with extent 1000 and viewport 200,
    /// offset 800 triggers a load, but offset 799.5 does not. A zero-height viewport or a missing
    /// view model skips the load.
    /// </summary>
    private async Task NugetListScrollChangedAsync(double offsetY)
    {
        if (NugetList.Scroll is { Viewport.Height: > 0 } && ViewModel != null && offsetY + NugetList.Scroll.Viewport.Height != 0
            && NugetList.Scroll.Extent.Height == offsetY + NugetList.Scroll.Viewport.Height)
        {
            // The busy indicator is set directly here and reset in finally, so it clears even if
            // NextPage throws.
            busyStatusIndicator.IsBusy = true;
            try
            {
                // Awaiting the command's observable waits until the next page's execution
                // completes.
                await ViewModel.NextPage.Execute();
            }
            finally
            {
                busyStatusIndicator.IsBusy = false;
            }
        }
    }

    /// <summary>
    /// Shows the input's message and title in an error box with an OK button. The interaction
    /// completes only after the box is dismissed.
    /// </summary>
    private IObservable<Unit> ShowErrorHandler(
        InteractionContext<(string Title, string Message), Unit> context)
    {
        return Observable.StartAsync(async () =>
        {
            await MessageBoxes.ShowAsync(this, context.Input.Message, context.Input.Title, ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error);
            context.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// Wraps the license list from the input in a new confirm view model and shows it modally over
    /// this window. IsConfirmed is read only after the dialog closes, so it reflects the user's
    /// choice.
    /// </summary>
    private IObservable<Unit> ShowConfirmLicenseWindowHandler(
            InteractionContext<List<NugetLicenseConfirmModel>, bool> context)
    {
        return Observable.StartAsync(async () =>
        {
            var vm = new NugetLicenseConfirmViewModel
            {
                LicenseConfirmModels = context.Input
            };
            var confirmWindow = new NugetLicenseConfirmView
            {
                ViewModel = vm
            };

            var parentWindow = this.GetWindow();
            await confirmWindow.ShowDialog(parentWindow);
            context.SetOutput(vm.IsConfirmed);
        }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// Selects the version from the input in the versions combo box and returns the version
    /// actually selected. A null input, or an input that matches no item, falls back to index 0.
    /// Example: with items 2.0.0, 1.5.0 and 1.0.0, input 1.5.0 gives index 1 and returns 1.5.0,
    /// while input 3.0.0 gives index 0 and returns 2.0.0.
    /// </summary>
    private IObservable<Unit> SelectVersionIndexHandler(InteractionContext<NuGetVersion, NuGetVersion?> context)
    {
        return Observable.Start(() =>
        {
            var index = 0;
            if (context.Input is null)
            {
                cmbVersions.SelectedIndex = index;
            }
            else
            {
                for (int i = 0; i < cmbVersions.Items.Count; i++)
                {
                    var versionInfo = cmbVersions.Items[i] as VersionInfo;
                    // Items that are not VersionInfo are skipped, and versions are compared with
                    // Equals.
                    if (versionInfo is not null && Equals(versionInfo.Version, context.Input))
                    {
                        index = i;
                        break;
                    }
                }
                cmbVersions.SelectedIndex = index;
            }
            NuGetVersion? version = null;
            // With no items the output stays null, even though the selected index was set to 0.
            if (cmbVersions is not null && cmbVersions.Items is not null && cmbVersions.Items.Count > 0)
            {
                version = (cmbVersions.Items[index] as VersionInfo)?.Version;
            }
            context.SetOutput(version);
        }, RxApp.MainThreadScheduler);
    }
}
