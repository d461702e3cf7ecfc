using Avalonia.ReactiveUI;
using ReactiveUI;
using Studio.Screens;
using System.Reactive.Disposables;

namespace Studio.Views.Editors;

/// <summary>
/// The expression of a property value, or the nodes and attributes of an element's XPath.
/// </summary>
public partial class PropertyEditorScreenView : ReactiveUserControl<PropertyEditorScreenViewModel>
{
    public PropertyEditorScreenView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            this.Bind(ViewModel, vm => vm.Expression, v => v.ExpressionBox.Text).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsXPathEditor, v => v.ExpressionBox.IsVisible, isXPath => !isXPath).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsXPathEditor, v => v.NodesView.IsVisible).DisposeWith(d);
        });
    }
}
