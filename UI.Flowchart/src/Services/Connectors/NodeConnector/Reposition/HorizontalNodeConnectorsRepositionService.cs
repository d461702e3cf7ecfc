/*
 * Handles placement for top and bottom connectors. X spreads from the node's centre by index, and
 * Y comes from the side subclass.
 */
using System.Numerics;
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.Services.Connectors.NodeConnector.Reposition;

internal abstract class HorizontalNodeConnectorsRepositionService : NodeConnectorsRepositionService
{
    public override NodeConnectorOrientation NodeConnectorOrientation => NodeConnectorOrientation.Horizontal;

    protected HorizontalNodeConnectorsRepositionService(NodeConnectorViewModel nodeConnector)
        : base(nodeConnector)
    {
    }

    public override Vector2 GetPosition()
    {
        // Example: node X 100, width 200 and index -1 give X 180.
        return new Vector2(ParentNode.X + NodeConnector.ParentNodeWidth / 2 + NodeConnector.PositionIndex * Spacing, GetSideY());
    }

    protected abstract float GetSideY();
}
