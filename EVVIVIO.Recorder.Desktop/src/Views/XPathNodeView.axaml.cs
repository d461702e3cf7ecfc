using System.Reactive.Disposables;
using Avalonia.ReactiveUI;
using EVVIVIO.Recorder.Mvvm.ViewModels;
using ReactiveUI;

namespace EVVIVIO.Recorder.Desktop.Views;

public partial class XPathNodeView : ReactiveUserControl<XPathNodeViewModel>
{
    public XPathNodeView()
    {
        InitializeComponent();

        // Activating the view activates the view model, which only then fills XPath and the attributes.
        this.WhenActivated(d =>
        {
            this.Bind(ViewModel, vm => vm.IsEnabled, v => v.isEnabled.IsChecked).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.XPath, v => v.xpath.Text).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SortedAttributes, v => v.attributes.ItemsSource).DisposeWith(d);
        });
    }
}
