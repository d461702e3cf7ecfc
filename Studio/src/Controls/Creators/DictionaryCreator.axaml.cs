/*
 * Code-behind of the dictionary editor. While it is active, entries come from the view model's
 * Arguments and the add button runs AddCommand. A single handler on the list serves every entry's
 * remove button.
 */
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Studio.ViewModels.Editors;
using System.Reactive.Disposables;
using VALVINOR.Core;

namespace Studio.Controls.Creators;

/// <summary>
/// Edits a dictionary's keys and value expressions.
/// </summary>
public partial class DictionaryCreator : ReactiveUserControl<DictionaryCreatorViewModel>
{
    public DictionaryCreator()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Arguments, v => v.EntriesList.ItemsSource).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.AddCommand, v => v.AddButton).DisposeWith(d);
        });
        // Clicks bubble up from the item buttons. Only a button with the remove class and an
        // ArgumentItem parameter runs RemoveCommand, and Subscribe is what starts that command.
        EntriesList.AddHandler(Button.ClickEvent, (_, e) =>
        {
            if (e.Source is Button { CommandParameter: ArgumentItem item } button && button.Classes.Contains("remove"))
                ViewModel?.RemoveCommand.Execute(item).Subscribe();
        });
    }
}
