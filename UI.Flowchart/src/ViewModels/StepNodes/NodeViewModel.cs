using System.Numerics;
using ReactiveUI.Fody.Helpers;
using UI.Flowchart.Enums;
using UI.Flowchart.Models;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.StepNodes.Containers;
using VALVINOR.Logic;

namespace UI.Flowchart.ViewModels.StepNodes;

/// <summary>
/// A step on the flowchart: its place and size, the connectors around it from which arrows
/// start, and the arrow ends attached to it.
/// </summary>
public class NodeViewModel : FlowchartItemViewModel
{
    private readonly List<NodeConnectorViewModel> _nodeConnectors;
    private readonly List<ArrowConnectorViewModel> _attachedArrowConnectors;

    public NodeViewModel(AbstractStep? step, FlowchartViewModel flowchart)
        : base(flowchart)
    {
        Step = step;
        _attachedArrowConnectors = new List<ArrowConnectorViewModel>();
        // One connector at the centre of each side.
        _nodeConnectors = new List<NodeConnectorViewModel>
        {
            new(this, NodeSide.Left, 0, flowchart),
            new(this, NodeSide.Top, 0, flowchart),
            new(this, NodeSide.Right, 0, flowchart),
            new(this, NodeSide.Bottom, 0, flowchart)
        };
    }

    /// <summary>
    /// Raised when a drag of an arrow end ended with an end attached to or detached from this step.
    /// </summary>
    public event EventHandler<ConnectionChangedEventArgs>? ConnectionChangedByUser;

    public AbstractStep? Step { get; }

    [Reactive]
    public float X { get; private set; }

    [Reactive]
    public float Y { get; private set; }

    [Reactive]
    public float Width { get; private set; }

    [Reactive]
    public float Height { get; private set; }

    [Reactive]
    public bool IsMouseNearStep { get; set; }

    /// <summary>
    /// How many arrows may start at this step.
    /// </summary>
    public int OutputConnectionsLimit { get; set; } = 1;

    public IReadOnlyList<NodeConnectorViewModel> NodeConnectors => _nodeConnectors;

    public ContainerNodeViewModel? ParentContainerNode { get; internal set; }

    public bool HasSize => Width > 0 && Height > 0;

    public void SetPosition(float x, float y)
    {
        if (X == x && Y == y)
        {
            return;
        }

        X = x;
        Y = y;
        RaiseBoundsChanged(new BoundsChangedEventArgs(true, false));
    }

    public void SetSize(float width, float height)
    {
        if (Width == width && Height == height)
        {
            return;
        }

        Width = width;
        Height = height;
        RaiseBoundsChanged(new BoundsChangedEventArgs(false, true));
    }

    /// <summary>
    /// Whether the position lies on the step or within offset of its edges.
    /// </summary>
    public bool BoundsContains(Vector2 position, double offset = 0) =>
        position.X >= X - offset && position.X <= X + Width + offset &&
        position.Y >= Y - offset && position.Y <= Y + Height + offset;

    public bool IsOutputConnectionsLimitReached() =>
        _attachedArrowConnectors.Count(x => x.IsStart) >= OutputConnectionsLimit;

    internal void Attach(ArrowConnectorViewModel arrowConnector)
    {
        if (!_attachedArrowConnectors.Contains(arrowConnector))
        {
            _attachedArrowConnectors.Add(arrowConnector);
        }

        UpdateOutputConnectionsState();
    }

    internal void Detach(ArrowConnectorViewModel arrowConnector)
    {
        _attachedArrowConnectors.Remove(arrowConnector);
        UpdateOutputConnectionsState();
    }

    internal void InvokeConnectionChangedByUser(ConnectionChangedEventArgs eventArgs) =>
        ConnectionChangedByUser?.Invoke(this, eventArgs);

    internal override void AddToPosition(float xChange, float yChange) => SetPosition(X + xChange, Y + yChange);

    internal override RectangleBounds GetBounds(float xOffsetAddition = 0, float yOffsetAddition = 0) =>
        new(X + xOffsetAddition, Y + yOffsetAddition, Width, Height);

    internal override async Task AddToFlowchartAsync()
    {
        await base.AddToFlowchartAsync();

        foreach (var nodeConnector in _nodeConnectors)
        {
            await nodeConnector.AddToFlowchartAsync();
        }
    }

    internal override async Task RemoveFromFlowchartAsync()
    {
        await base.RemoveFromFlowchartAsync();

        foreach (var nodeConnector in _nodeConnectors)
        {
            await nodeConnector.RemoveFromFlowchartAsync();
        }
    }

    private protected void AddNodeConnector(NodeConnectorViewModel nodeConnector) => _nodeConnectors.Add(nodeConnector);

    private void UpdateOutputConnectionsState()
    {
        // An arrow started from a connector marks every connector of the same kind on this step.
        var outputSourceTypes = _attachedArrowConnectors
            .Where(x => x.IsStart)
            .Select(x => x.Arrow.SourceNodeConnector.GetType())
            .ToList();

        foreach (var nodeConnector in _nodeConnectors)
        {
            nodeConnector.IsParentNodeHasOutputConnectionFromSameSourceType = outputSourceTypes.Contains(nodeConnector.GetType());
        }
    }
}
