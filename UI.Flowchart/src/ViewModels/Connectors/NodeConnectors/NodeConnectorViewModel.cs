using System.Numerics;
using ReactiveUI.Fody.Helpers;
using UI.Flowchart.Enums;
using UI.Flowchart.Models;
using UI.Flowchart.Services.Connectors.NodeConnector.Reposition;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.ViewModels.Connectors.NodeConnectors;

/// <summary>
/// A handle on one side of a step from which the user draws an arrow. It sits just outside the
/// step's edge, spaced from the side's centre by its index, and follows the step.
/// </summary>
public class NodeConnectorViewModel : FlowchartItemViewModel
{
    private const float Size = 10;
    private readonly NodeConnectorsRepositionService _repositionService;

    public NodeConnectorViewModel(NodeViewModel parentNode, NodeSide side, int positionIndex, FlowchartViewModel flowchart)
        : this(parentNode, side, positionIndex, flowchart, false)
    {
    }

    private protected NodeConnectorViewModel(
        NodeViewModel parentNode,
        NodeSide side,
        int positionIndex,
        FlowchartViewModel flowchart,
        bool attachToHeader
    ) : base(flowchart)
    {
        ParentNode = parentNode;
        PositionIndex = positionIndex;
        _repositionService = NodeConnectorsRepositionService.CreateNew(this, side);
        _repositionService.AttachToHeader = attachToHeader;

        ParentNode.BoundsChanged += (_, _) => UpdatePosition();
        UpdatePosition();
    }

    public NodeViewModel ParentNode { get; }

    public int PositionIndex { get; }

    public NodeSide Side => _repositionService.NodeConnectorSide;

    [Reactive]
    public float X { get; private set; }

    [Reactive]
    public float Y { get; private set; }

    [Reactive]
    public bool IsMouseDown { get; set; }

    [Reactive]
    public bool IsParentNodeHasOutputConnectionFromSameSourceType { get; internal set; }

    /// <summary>
    /// A connector attached to the header measures from the header instead of the whole step.
    /// </summary>
    internal float ParentNodeWidth => ParentNode.Width;

    internal float ParentNodeHeight => _repositionService.AttachToHeader && ParentNode is ContainerNodeViewModel container
        ? container.HeaderHeight
        : ParentNode.Height;

    internal NodeConnectorsRepositionService RepositionService => _repositionService;

    /// <summary>
    /// Starts an arrow at this connector and puts it on the flowchart. Without an end step the
    /// arrow's end is being dragged, starting at this connector.
    /// </summary>
    public async Task<ArrowViewModel> ConnectAsync(NodeViewModel? endNode = null)
    {
        var arrow = new ArrowViewModel(this, endNode, Flowchart, endNode is null);
        if (endNode is null)
        {
            arrow.EndArrowConnector.MoveOnDrag(new Vector2(X, Y));
        }

        await arrow.AddToFlowchartAsync();
        return arrow;
    }

    /// <summary>
    /// Connectors follow their step, so a canvas shift moves them through the step.
    /// </summary>
    internal override void AddToPosition(float xChange, float yChange)
    {
    }

    internal override RectangleBounds GetBounds(float xOffsetAddition = 0, float yOffsetAddition = 0) =>
        new(X - Size / 2 + xOffsetAddition, Y - Size / 2 + yOffsetAddition, Size, Size);

    private void UpdatePosition()
    {
        var position = _repositionService.GetPosition();
        X = position.X;
        Y = position.Y;
    }
}
