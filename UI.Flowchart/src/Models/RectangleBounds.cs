namespace UI.Flowchart.Models;

/// <summary>
/// Position and size of an item on the canvas.
/// </summary>
public readonly record struct RectangleBounds(float X, float Y, float Width, float Height)
{
    public float Right => X + Width;

    public float Bottom => Y + Height;
}
