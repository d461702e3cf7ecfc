/*
 * Code-behind of the selection hint window. It binds the cancel button to the view model and
 * switches the hint text as ShowSelectColumnToolTip changes.
 */
using System.Reactive.Disposables;
using Avalonia.ReactiveUI;
using EVVIVIO.Recorder.Desktop.Localization;
using EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;
using ReactiveUI;

namespace EVVIVIO.Recorder.Desktop;

/// <summary>
/// The hint shown while an element is picked: two elements for a column, one otherwise.
/// </summary>
public partial class SelectionWindow : ReactiveWindow<SelectionViewModel>
{
    public SelectionWindow()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.BindCommand(ViewModel, vm => vm.CancelSelection, v => v.cancel).DisposeWith(d);
            this.WhenAnyValue(v => v.ViewModel!.ShowSelectColumnToolTip)
                .Subscribe(selectColumn =>
                {
                    // True shows the two-element text with its image; false shows the one-element
                    // text and hides the image.
                    toolTip.textBlock.Text = selectColumn
                        ? UI.SelectionTooltip_SelectTwoElement_TextBlock
                        : UI.SelectionTooltip_SelectElement_TextBlock;
                    toolTip.image.IsVisible = selectColumn;
                })
                .DisposeWith(d);
        });
    }
}
