/*
 * Converts an Avalonia pixel rectangle to a System.Drawing rectangle, field for field.
 */
using Avalonia;
using System.Drawing;

namespace Studio.Extensions;

public static class RectangleExtensions
{
    public static Rectangle ToRectangle(this PixelRect rect) => new(rect.X, rect.Y, rect.Width, rect.Height);
}
