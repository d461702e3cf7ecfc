using System.Runtime.Serialization;

namespace Images.Core;

/// <summary>
/// An image of a screen area: its size and its pixels, four bytes (BGRA) each, row by row.
/// </summary>
[DataContract]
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

    [DataMember]
    public int Width { get; private set; }

    [DataMember]
    public int Height { get; private set; }

    [DataMember]
    public byte[] Pixels { get; private set; }

    public override string ToString() => $"{Width}x{Height}";
}
