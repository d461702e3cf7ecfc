/*
 * Event data telling which parts of the bounds changed: the position, the size, or both.
 */
namespace UI.Flowchart.Models;

public sealed class BoundsChangedEventArgs : EventArgs
{
    public BoundsChangedEventArgs(bool isPositionChanged, bool isSizeChanged)
    {
        IsPositionChanged = isPositionChanged;
        IsSizeChanged = isSizeChanged;
    }

    public bool IsPositionChanged { get; }

    public bool IsSizeChanged { get; }
}
