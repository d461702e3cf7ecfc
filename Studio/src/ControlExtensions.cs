using Avalonia.Controls;

namespace Studio;

public static class ControlExtensions
{
    /// <summary>
    /// The window that holds the control (a window gives itself); null while it is in none.
    /// </summary>
    public static Window GetWindow(this Control control) => TopLevel.GetTopLevel(control) as Window;
}
