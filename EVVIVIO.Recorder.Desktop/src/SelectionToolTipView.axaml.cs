/*
 * Avalonia user control whose visual content is defined in paired markup.
 */
using Avalonia.Controls;

namespace EVVIVIO.Recorder.Desktop
{
    public partial class SelectionToolTipView : UserControl
    {
        public SelectionToolTipView()
        {
            // Builds the markup-defined children; they exist only after this call.
            InitializeComponent();
        }
    }
}
