/*
 * Keeps one arrow-end connector positioned while it is dragged and after its arrow path changes.
 * MoveOnDrag attaches it to the topmost eligible node within 10 units of the cursor, or detaches
 * it, and then repositions it. While attached, the position follows the matching end of each
 * recalculated path. Activate subscribes to path recalculation and syncs the position at once;
 * Deactivate unsubscribes.
 */
using System.Linq;
using System.Numerics;
using System.Reactive.Disposables;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Services.Connectors.ArrowConnector;

internal sealed class ArrowConnectorRepositionService
{
    private const double AttachOffset = 10;

    private readonly ArrowConnectorViewModel _arrowConnector;
    /// <summary>
    /// Holds the last path endpoint for this connector. UpdateCanvasPos uses it only while the
    /// connector is attached.
    /// </summary>
    private Vector2? _connectorPosRelativeToCanvas;

    internal ArrowConnectorRepositionService(ArrowConnectorViewModel arrowConnector)
    {
        _arrowConnector = arrowConnector;
    }

    internal bool IsAttached => AttachedNode != null;

    internal NodeViewModel? AttachedNode { get; private set; }
    internal Vector2 CenterPosOnCanvas { get; private set; }

    internal void Activate(CompositeDisposable d)
    {
        _arrowConnector.Arrow.PathRecalculated += HandleArrowPathRecalculated;

        UpdateConnectorPositionFromArrowPath(_arrowConnector.Arrow.Path);
    }

    internal void Deactivate()
    {
        _arrowConnector.Arrow.PathRecalculated -= HandleArrowPathRecalculated;
    }

    internal void MoveOnDrag(Vector2 mousePos)
    {
        bool attached = TryAttachOnDrag(mousePos);
        if (!attached)
        {
            if (IsAttached)
            {
                Detach();
            }
        }

        UpdateCanvasPos(mousePos);
    }

    internal void Attach(NodeViewModel node)
    {
        // A different node is detached first so that no two nodes hold this connector. The view
        // model is told before the node.
        if (AttachedNode != null && AttachedNode != node)
        {
            Detach();
        }

        AttachedNode = node;
        _arrowConnector.UpdateAttachedNode();
        AttachedNode?.Attach(_arrowConnector);
    }
    
    internal void Detach()
    {
        // Clears the node and notifies the connector view model, then tells the former node. It
        // does nothing when not attached.
        if (!IsAttached) return;

        var prevAttachedNode = AttachedNode;
        AttachedNode = null;
        _arrowConnector.UpdateAttachedNode();
        if (prevAttachedNode is null) return;

        prevAttachedNode.Detach(_arrowConnector);
    }

    private bool TryAttachOnDrag(Vector2 mousePos)
    {
        // A candidate must have a Step, must not be the opposite end's node, and must contain the
        // cursor within a 10-unit margin. The highest ZIndex wins.
        NodeViewModel? nodeForAttach = _arrowConnector.Flowchart.Nodes
            .Where(node => node.Step != null
                           && node != _arrowConnector.OppositeConnector.AttachedNode
                           && node.BoundsContains(mousePos, AttachOffset))
            .OrderByDescending(x => x.ZIndex)
            .FirstOrDefault();

        if (nodeForAttach is not null && AttachedNode != nodeForAttach)
        {
            Attach(nodeForAttach);
            UpdateCanvasPos();
            return true;
        }

        // The connector is already on this node, so nothing changes.
        if (nodeForAttach is not null && AttachedNode == nodeForAttach)
        {
            return true;
        }

        return false;
    }

    private void UpdateCanvasPos(Vector2? mousePos = null)
    {
        // When attached with a known endpoint, the centre snaps to the path end. Otherwise it
        // follows the mouse, or stays put when no mouse position is given.
        if (_connectorPosRelativeToCanvas.HasValue && AttachedNode != null)
        {
            CenterPosOnCanvas = _connectorPosRelativeToCanvas.Value;
        }
        else if (mousePos.HasValue)
        {
            CenterPosOnCanvas = mousePos.Value;
        }

        _arrowConnector.UpdatePosition();
    }

    private void UpdateConnectorPositionFromArrowPath(IEnumerable<Vector2> arrowPath)
    {
        if (AttachedNode is null) return;
        Vector2 newPos;

        // The start connector takes the first path point and the end connector the last. An empty
        // path yields (0, 0).
        if (_arrowConnector.IsStart)
        {
            newPos = arrowPath.FirstOrDefault();
        }
        else
        {
            newPos = arrowPath.LastOrDefault();
        }

        _connectorPosRelativeToCanvas = newPos;
        UpdateCanvasPos();
    }

    private void HandleArrowPathRecalculated(object? sender, IEnumerable<Vector2> e)
    {
        UpdateConnectorPositionFromArrowPath(e);
    }
}
