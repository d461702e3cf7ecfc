/*
 * Places connectors 13 units left of the node and supplies nearby routing coordinates.
 */
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.Services.Connectors.NodeConnector.Reposition;

internal sealed class LeftSideNodeConnectorsRepositionService : VerticalNodeConnectorsRepositionService
{
    internal LeftSideNodeConnectorsRepositionService(NodeConnectorViewModel nodeConnector)
        : base(nodeConnector)
    {
    }

    public override NodeSide NodeConnectorSide => NodeSide.Left;
    
    public override IEnumerable<float> GetArrowPathGraphXAxisPoint()
    {
        // The middle X line is the node's left edge, not the connector's X.
        return
        [
            ParentNode.X - 10,
            ParentNode.X,
            ParentNode.X + NodeConnector.ParentNodeWidth + 10
        ];
    }
    /// <summary>
    /// The Y lines are 10 above the node, the connector's Y, and 10 below the bottom edge.
    /// </summary>
    public override IEnumerable<float> GetArrowPathGraphYAxisPoint()
    {
        var position = GetPosition();
        return
        [
            ParentNode.Y - 10, 
            position.Y,
            ParentNode.Y + NodeConnector.ParentNodeHeight + 10
        ];
    }

    /// <summary>
    /// Example: node X 100 gives 87.
    /// </summary>
    protected override float GetSideX() => ParentNode.X - NodeOffset;
}
