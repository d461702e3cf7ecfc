// Stand-in for the screen capture, which can't run here: every screenshot is a blank picture of
// the asked size.
using Images.Core;
using System.Drawing;

namespace StudioStandIns;

public class BlankVirtualScreen(int width = 1920, int height = 1080) : IVirtualScreen
{
    public Picture GetScreenshot(Rectangle? area)
    {
        var size = area?.Size ?? new Size(width, height);
        return new Picture(size.Width, size.Height, new byte[size.Width * size.Height * 4]);
    }
}
