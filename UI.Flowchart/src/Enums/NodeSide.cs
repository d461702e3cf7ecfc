namespace UI.Flowchart.Enums;

/// <summary>
/// Side of a step on which a connector sits.
/// </summary>
public enum NodeSide
{
    Left,
    Top,
    Right,
    Bottom
}
