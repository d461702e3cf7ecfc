/*
 * Queue of form fields, with an add button bound to a command and per-row buttons routed through
 * one click handler on the list.
 */
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using BR.Master.FormModels;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Tools;
using System.Reactive.Disposables;

namespace Studio.Views.ProjectScreen.Tools;

public partial class FormFieldQueueView : ReactiveUserControl<FormFieldQueueViewModel>
{
    public FormFieldQueueView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Model.Fields, v => v.FieldsList.ItemsSource).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.AddCommand, v => v.AddButton).DisposeWith(d);
        });
        // Registered once in the constructor, outside WhenActivated, so it stays for the control's
        // lifetime. Clicks from the rows' buttons bubble up to it.
        FieldsList.AddHandler(Button.ClickEvent, (_, e) =>
        {
            if (e.Source is not Button { CommandParameter: FormField field } button || ViewModel is null)
                return;
            // A button with the up class moves its field up; any other button carrying a FormField
            // removes it.
            var command = button.Classes.Contains("up") ? ViewModel.MoveUpCommand : ViewModel.RemoveCommand;
            // Execute returns a cold observable, so Subscribe is what actually runs the command.
            command.Execute(field).Subscribe();
        });
    }
}
