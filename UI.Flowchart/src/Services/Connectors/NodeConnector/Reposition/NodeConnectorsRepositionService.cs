/*
 * Computes where a node connector sits on one node side and which nearby coordinates arrow routing
 * may pass through. CreateNew picks the subclass for a side.
 */
using System;
using System.Numerics;
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Services.Connectors.NodeConnector.Reposition;

internal abstract class NodeConnectorsRepositionService
{
    internal bool AttachToHeader { get; set; }

    /// <summary>
    /// Spacing separates neighbouring connectors by PositionIndex. NodeOffset is the gap between
    /// the node's edge and a connector.
    /// </summary>
    internal const float Spacing = 20f;
    internal const float NodeOffset = 13;
    
    private readonly NodeConnectorViewModel _nodeConnector;

    public abstract NodeSide NodeConnectorSide { get; }
    public abstract NodeConnectorOrientation NodeConnectorOrientation { get; }

    protected NodeConnectorViewModel NodeConnector => _nodeConnector;
    protected NodeViewModel ParentNode => _nodeConnector.ParentNode;

    protected NodeConnectorsRepositionService(NodeConnectorViewModel nodeConnector)
    {
        _nodeConnector = nodeConnector;
    }

    /// <summary>
    /// Each returns three values on its axis: 10 before the node, a side or connector line, and 10
    /// past the far edge.
    /// </summary>
    public abstract IEnumerable<float> GetArrowPathGraphXAxisPoint();
    public abstract IEnumerable<float> GetArrowPathGraphYAxisPoint();

    public abstract Vector2 GetPosition();

    internal static NodeConnectorsRepositionService CreateNew(NodeConnectorViewModel nodeConnector, NodeSide side)
    {
        // Any side other than the four named ones throws NotImplementedException.
        return side switch
        {
            NodeSide.Left => new LeftSideNodeConnectorsRepositionService(nodeConnector),
            NodeSide.Top => new TopSideNodeConnectorsRepositionService(nodeConnector),
            NodeSide.Right => new RightSideNodeConnectorsRepositionService(nodeConnector),
            NodeSide.Bottom => new BottomSideNodeConnectorsRepositionService(nodeConnector),
            _ => throw new NotImplementedException()
        };
    }
}
