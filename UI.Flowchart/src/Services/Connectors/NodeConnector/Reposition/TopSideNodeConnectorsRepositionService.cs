/*
 * Places connectors 13 units above the node and supplies nearby routing coordinates.
 */
using System.Numerics;
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.Services.Connectors.NodeConnector.Reposition;

internal sealed class TopSideNodeConnectorsRepositionService : HorizontalNodeConnectorsRepositionService
{
    internal TopSideNodeConnectorsRepositionService(NodeConnectorViewModel nodeConnector)
        : base(nodeConnector)
    {
    }

    public override NodeSide NodeConnectorSide => NodeSide.Top;
    
    public override IEnumerable<float> GetArrowPathGraphXAxisPoint()
    {
        // The X lines are 10 left of the node, the connector's X, and 10 past the right edge.
        Vector2 position = GetPosition();
        return
        [
            ParentNode.X - 10, 
            position.X,
            ParentNode.X + NodeConnector.ParentNodeWidth + 10
        ];
    }

    public override IEnumerable<float> GetArrowPathGraphYAxisPoint()
    {
        // The middle Y line is the node's top edge, 13 below the connector.
        return
        [
            ParentNode.Y - 10, 
            ParentNode.Y, 
            ParentNode.Y + NodeConnector.ParentNodeHeight + 10 
        ];
    }

    /// <summary>
    /// Example: node Y 50 gives 37.
    /// </summary>
    protected override float GetSideY() => ParentNode.Y - NodeOffset;
}
