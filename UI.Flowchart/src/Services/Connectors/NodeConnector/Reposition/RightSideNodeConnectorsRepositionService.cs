/*
 * Places connectors 13 units right of the node and supplies nearby routing coordinates.
 */
using System.Numerics;
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.Services.Connectors.NodeConnector.Reposition;

internal sealed class RightSideNodeConnectorsRepositionService : VerticalNodeConnectorsRepositionService
{
    internal RightSideNodeConnectorsRepositionService(NodeConnectorViewModel nodeConnector)
        : base(nodeConnector)
    {
    }

    public override NodeSide NodeConnectorSide => NodeSide.Right;
    
    public override IEnumerable<float> GetArrowPathGraphXAxisPoint()
    {
        // The middle X line is the node's right edge, 13 short of the connector.
        return
        [
            ParentNode.X - 10,
            ParentNode.X + NodeConnector.ParentNodeWidth,
            ParentNode.X + NodeConnector.ParentNodeWidth + 10
        ];
    }

    public override IEnumerable<float> GetArrowPathGraphYAxisPoint()
    {
        // The Y lines are 10 above the node, the connector's Y, and 10 past the bottom.
        Vector2 position = GetPosition();
        return
        [
            ParentNode.Y - 10,
            position.Y,
            ParentNode.Y + NodeConnector.ParentNodeHeight + 10
        ];
    }

    /// <summary>
    /// Example: node X 100 and width 200 give 313.
    /// </summary>
    protected override float GetSideX() => ParentNode.X + NodeConnector.ParentNodeWidth + NodeOffset;
}
