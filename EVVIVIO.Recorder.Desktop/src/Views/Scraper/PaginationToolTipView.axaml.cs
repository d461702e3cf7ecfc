/*
 * Avalonia user control code-behind whose constructor only loads the layout defined in its paired
 * markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using static EVVIVIO.Recorder.Desktop.Localization.UI;

namespace EVVIVIO.Recorder.Desktop.Views.Scraper;

public partial class PaginationToolTipView : UserControl
{
    public PaginationToolTipView()
    {
        // Without this call, none of the markup-defined content would be built into the control.
        InitializeComponent();
    }
}
