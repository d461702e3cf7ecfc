using Avalonia.Controls;

namespace EVVIVIO.Recorder.Desktop.Views;

/// <summary>
/// The XPath editor of a column: its nodes and their attributes, changed in place.
/// </summary>
public partial class XPathEditorWindow : Window
{
    public XPathEditorWindow()
    {
        InitializeComponent();

        ok.Click += (_, _) => Close();
    }
}
