/*
 * Code-behind of an XPath attribute row. While the control is active, it binds the enabled box,
 * the name, the value, the edit and accept buttons and the script variable list to
 * XPathAttributeViewModel.
 */
using System.Reactive.Disposables;
using Avalonia.ReactiveUI;
using EVVIVIO.Recorder.Mvvm.ViewModels;
using ReactiveUI;

namespace EVVIVIO.Recorder.Desktop.Views;

/// <summary>
/// An attribute of an XPath node: on or off, its value shown or edited, or bound to a script variable.
/// </summary>
public partial class XPathAttributeView : ReactiveUserControl<XPathAttributeViewModel>
{
    public XPathAttributeView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.Bind(ViewModel, vm => vm.IsEnabled, v => v.isEnabled.IsChecked).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Name, v => v.name.Text).DisposeWith(d);
            // Value feeds both the read-only text and the editor, and only the editor writes back.
            this.OneWayBind(ViewModel, vm => vm.Value, v => v.value.Text).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.Value, v => v.valueEditor.Text).DisposeWith(d);

            // IsEditingValue switches pairs: while editing, the editor and the accept button show
            // and the text and the edit button hide; otherwise the reverse.
            this.OneWayBind(ViewModel, vm => vm.IsEditingValue, v => v.value.IsVisible, editing => !editing).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsEditingValue, v => v.edit.IsVisible, editing => !editing).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsEditingValue, v => v.valueEditor.IsVisible).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsEditingValue, v => v.accept.IsVisible).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.EditAttributeValueCommand, v => v.edit).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.AcceptAttributeValueChangeCommand, v => v.accept).DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.ScriptVariableNames, v => v.variables.ItemsSource).DisposeWith(d);
            // SelectedItem is an object, so the converter back keeps only strings; any other
            // selection sets null.
            this.Bind(ViewModel, vm => vm.SelectedVariableName, v => v.variables.SelectedItem,
                name => name, item => item as string).DisposeWith(d);
        });
    }
}
