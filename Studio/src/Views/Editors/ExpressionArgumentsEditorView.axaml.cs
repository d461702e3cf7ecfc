/*
 * Gives the import button its localized label. While the view is active, it binds the argument
 * list, the import path text and the add and import commands to the view model, and each binding
 * is disposed when the view deactivates. Removing an argument is not bound: it goes through one
 * click handler on the list.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Studio.Localization;
using Studio.ViewModels.Editors;
using System.Reactive.Disposables;
using VALVINOR.Core;

namespace Studio.Views.Editors;

public partial class ExpressionArgumentsEditorView : ReactiveUserControl<ExpressionArgumentsEditorViewModel>
{
    public ExpressionArgumentsEditorView()
    {
        InitializeComponent();
        ImportButton.Content = UIElements.ExpressionArgumentsEditor_Import;
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Arguments, v => v.ArgumentsList.ItemsSource).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ImportScriptFilePath, v => v.ImportPathText.Text).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.AddCommand, v => v.AddButton).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.ImportCommand, v => v.ImportButton).DisposeWith(d);
        });
        // The remove buttons live in the item template: their clicks bubble up to here.
        ArgumentsList.AddHandler(Button.ClickEvent, (_, e) =>
        {
            // Only buttons with the "remove" class whose CommandParameter is an ArgumentItem start
            // a removal; other clicks in the list pass by. Subscribe is needed because Execute
            // does nothing until subscribed.
            if (e.Source is Button { CommandParameter: ArgumentItem item } button && button.Classes.Contains("remove"))
                ViewModel?.RemoveCommand.Execute(item).Subscribe();
        });
    }
}
