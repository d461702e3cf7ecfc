namespace UI.Flowchart.Enums;

/// <summary>
/// Direction along which the connectors of one side are spaced: along X on the top and bottom
/// sides, along Y on the left and right sides.
/// </summary>
public enum NodeConnectorOrientation
{
    Horizontal,
    Vertical
}
