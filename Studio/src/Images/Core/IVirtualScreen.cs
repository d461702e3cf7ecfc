using System.Drawing;

namespace Images.Core;

/// <summary>
/// The desktop spanning every screen.
/// </summary>
public interface IVirtualScreen
{
    /// <summary>
    /// A screenshot of the area, or of the whole desktop when area is null.
    /// </summary>
    Picture GetScreenshot(Rectangle? area);
}
