namespace Images.Core;

/// <summary>
/// An image of a screen area: its size and its pixels, four bytes (BGRA) each, row by row.
/// </summary>
public class Picture
{
    public Picture(int width, int height, byte[] pixels)
    {
        if (pixels.Length != width * height * 4)
            throw new System.ArgumentException("The pixels do not match the size.", nameof(pixels));
        Width = width;
        Height = height;
        Pixels = pixels;
    }

    public int Width { get; }

    public int Height { get; }

    public byte[] Pixels { get; }

    public override string ToString() => $"{Width}x{Height}";
}
