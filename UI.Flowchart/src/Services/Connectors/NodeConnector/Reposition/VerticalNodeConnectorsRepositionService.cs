/*
 * Handles placement for left and right connectors. Y spreads from the node's vertical centre by
 * index, and X comes from the side subclass.
 */
using System.Numerics;
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.Services.Connectors.NodeConnector.Reposition;

internal abstract class VerticalNodeConnectorsRepositionService : NodeConnectorsRepositionService
{
    public override NodeConnectorOrientation NodeConnectorOrientation => NodeConnectorOrientation.Vertical;

    protected VerticalNodeConnectorsRepositionService(NodeConnectorViewModel nodeConnector) 
        : base(nodeConnector)
    {
    }

    public override Vector2 GetPosition()
    {
        // Example: node Y 50, height 80 and index 2 give Y 130.
        float y = ParentNode.Y + NodeConnector.ParentNodeHeight / 2 + NodeConnector.PositionIndex * Spacing;
        return new Vector2(GetSideX(), y);
    }

    protected abstract float GetSideX();
}
