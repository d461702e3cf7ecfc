/*
 * Places connectors below the node and supplies nearby coordinates that arrow routing may use.
 */
using System.Numerics;
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.Services.Connectors.NodeConnector.Reposition;

internal sealed class BottomSideNodeConnectorsRepositionService : HorizontalNodeConnectorsRepositionService
{
    internal BottomSideNodeConnectorsRepositionService(NodeConnectorViewModel nodeConnector)
        : base(nodeConnector)
    {
    }
    
    public override NodeSide NodeConnectorSide => NodeSide.Bottom;
    
    /// <summary>
    /// The X lines are 10 left of the node, the connector's X, and 10 past the right edge.
    /// </summary>
    public override IEnumerable<float> GetArrowPathGraphXAxisPoint()
    {
        Vector2 position = GetPosition();
        return
        [
            ParentNode.X - 10,
            position.X,
            ParentNode.X + NodeConnector.ParentNodeWidth + 10
        ];
    }

    /// <summary>
    /// The middle Y line is the node's bottom edge, 13 above the connector.
    /// </summary>
    public override IEnumerable<float> GetArrowPathGraphYAxisPoint()
    {
        return
        [
            ParentNode.Y - 10,
            ParentNode.Y + NodeConnector.ParentNodeHeight,
            ParentNode.Y + NodeConnector.ParentNodeHeight + 10
        ];
    }

    /// <summary>
    /// Example: node Y 50 and height 80 give 143.
    /// </summary>
    protected override float GetSideY() => ParentNode.Y + NodeConnector.ParentNodeHeight + NodeOffset;
}
