/*
 * View of one property row. It binds the name, a two-way value text, and the edit and
 * select-element commands to a StepPropertyValueEditorViewModel. While active, it also answers the
 * view model's dialog and window interactions and refreshes the view model whenever its window is
 * activated. Everything set up in WhenActivated is undone when activation ends.
 */
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Studio.Localization;
using Studio.ViewModels.ProjectScreen.Panels;
using System;
using System.Reactive.Disposables;

namespace Studio.Views.ProjectScreen.Panels;

/// <summary>
/// One property of a step: its name, its value or expression, and the button that opens the
/// property's editor.
/// </summary>
public partial class StepPropertyValueEditorView : ReactiveUserControl<StepPropertyValueEditorViewModel>
{
    public StepPropertyValueEditorView()
    {
        InitializeComponent();
        // Set once at construction from the localized strings rather than bound.
        SelectElementButton.Content = UIElements.StepPropertyEditor_SelectElement;
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Name, v => v.NameText.Text).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.Text, v => v.ValueBox.Text).DisposeWith(d);
            // The selector inverts the flag: IsTextEditable true gives IsReadOnly false, so a
            // value that only its dialog can edit shows as read-only text.
            this.OneWayBind(ViewModel, vm => vm.IsTextEditable, v => v.ValueBox.IsReadOnly, editable => !editable).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.EditCommand, v => v.EditButton).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.SelectElementCommand, v => v.SelectElementButton).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsElement, v => v.SelectElementButton.IsVisible).DisposeWith(d);

            // Each call returns a disposable for one interaction handler. Disposing them with d
            // means a detached row stops answering its view model's interactions.
            this.BindShowEditorDialogInteraction().DisposeWith(d);
            this.BindShowElementSelectorInteraction().DisposeWith(d);
            this.BindShowElementSelectorErrorInteraction().DisposeWith(d);
            this.BindShowScreenRegionSelectorInteraction().DisposeWith(d);
            this.BindShowFileDialogInteraction().DisposeWith(d);
            this.BindShowDirectoryDialogInteraction().DisposeWith(d);
            this.BindShowHotKeyReaderInteraction().DisposeWith(d);
            this.BindHideWindowInteraction().DisposeWith(d);

            // A dialog edits the value in place; the window comes back to the front when it closes.
            if (TopLevel.GetTopLevel(this) is Window window)
            {
                // One handler instance is kept so the same delegate can be removed when activation
                // ends; otherwise each reactivation would add another Refresh call. A row not
                // hosted in a Window gets no refresh.
                EventHandler refresh = (_, _) => ViewModel?.Refresh();
                window.Activated += refresh;
                Disposable.Create(() => window.Activated -= refresh).DisposeWith(d);
            }
        });
    }
}
