/*
 * Keeps the polyline of a flowchart arrow between two arrow connectors up to date and reports the
 * user's attach and detach actions to the affected nodes. Activation subscribes to the connectors'
 * bounds and attachment events, and to bounds and ZIndex changes of the attached nodes, then
 * computes the initial ZIndex, the same-parent flag and the path; deactivation removes those
 * subscriptions. Path rebuilding goes to ArrowPathBuilder and is skipped while
 * SuspendArrowPathUpdate is set. A command fed by the end connector's IsDragging snapshots the
 * attached nodes when a drag starts and raises connection events when it ends.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Numerics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Roy_T.AStar.Graphs;
using UI.Flowchart.Enums;
using UI.Flowchart.Extensions;
using UI.Flowchart.Models;
using UI.Flowchart.Services.Arrow;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.ViewModels;

public sealed class ArrowViewModel : FlowchartItemViewModel
{
    /// <summary>
    /// Constant switch for showing the routing graph nodes held in _pathGraphNodes.
    /// </summary>
    private const bool DisplayPathGraph = false;
    private readonly ArrowPathBuilder _arrowPathBuilder;
    /// <summary>
    /// View models reused across calls of DisplayPathGraphNodesAsync and removed together with the
    /// arrow.
    /// </summary>
    private readonly List<PathGraphNodeViewModel> _pathGraphNodes;
    private NodeConnectorViewModel _sourceNodeConnector;
    /// <summary>
    /// Nodes attached when the end connector started dragging, compared with the nodes attached
    /// when the drag ends.
    /// </summary>
    private NodeViewModel? _previousStartNode;
    private NodeViewModel? _previousEndNode;

    public ArrowViewModel(
        NodeConnectorViewModel sourceNodeConnector,
        NodeViewModel? endNode,
        FlowchartViewModel flowchart,
        bool isEndBeingDragged
    ) : base(flowchart)
    {
        _pathGraphNodes = new List<PathGraphNodeViewModel>();
        _sourceNodeConnector = sourceNodeConnector;
        StartArrowConnector = new ArrowConnectorViewModel(this, true, _flowchart);
        EndArrowConnector = new ArrowConnectorViewModel(this, false, _flowchart) { IsDragging = isEndBeingDragged };

        StartArrowConnector.Attach(sourceNodeConnector.ParentNode);
        if (endNode is not null)
        {
            EndArrowConnector.Attach(endNode);
        }

        // Runs before the path builder exists, so an arrow created between nodes inside one
        // collapsed container starts hidden.
        HideIfNodesInSameCollapsedContainer();

        _arrowPathBuilder = new ArrowPathBuilder(StartArrowConnector, EndArrowConnector);

        InvokeConnectionChangedCommand = ReactiveCommand.Create<bool>(CommandToInvokeConnectionChanged);
        this.WhenActivated(d =>
        {
            StartArrowConnector.BoundsChanged += HandleArrowConnectorPositionChanged;
            EndArrowConnector.BoundsChanged += HandleArrowConnectorPositionChanged;
            StartArrowConnector.AttachedNodeChanged += HandleArrowConnectorAttachedNodeChanged;
            EndArrowConnector.AttachedNodeChanged += HandleArrowConnectorAttachedNodeChanged;

            // Handlers are bound here rather than in the constructor so they exist only while the
            // view model is active and are paired with the removals below.
            SetAttachedNodeBindings(StartArrowConnector.AttachedNode);
            SetAttachedNodeBindings(EndArrowConnector.AttachedNode);

            // Skip(1) drops the value emitted at subscription, so the command runs only on real
            // drag starts (true) and drag ends (false).
            this.WhenAnyValue(x => x.EndArrowConnector.IsDragging).Skip(1).InvokeCommand(this, x => x.InvokeConnectionChangedCommand)
                .DisposeWith(d);

            UpdateZIndex();
            UpdateIsAttachedNodesHasSameParent();
            RecalculateArrowPath();

            Disposable.Create(() =>
            {
                StartArrowConnector.BoundsChanged -= HandleArrowConnectorPositionChanged;
                EndArrowConnector.BoundsChanged -= HandleArrowConnectorPositionChanged;
                StartArrowConnector.AttachedNodeChanged -= HandleArrowConnectorAttachedNodeChanged;
                EndArrowConnector.AttachedNodeChanged -= HandleArrowConnectorAttachedNodeChanged;

                RemoveAttachedNodeBindings(StartArrowConnector.AttachedNode);
                RemoveAttachedNodeBindings(EndArrowConnector.AttachedNode);
            })
                .DisposeWith(d);
        });
    }

    private ReactiveCommand<bool, Unit> InvokeConnectionChangedCommand { get; set; }
    public event EventHandler<IEnumerable<Vector2>>? PathRecalculated;
    public ArrowConnectorViewModel StartArrowConnector { get; private set; }
    public ArrowConnectorViewModel EndArrowConnector { get; private set; }
    public ReadOnlyCollection<Vector2> Path => _arrowPathBuilder.Path;

    public NodeConnectorViewModel SourceNodeConnector => _sourceNodeConnector;

    internal IEnumerable<PathGraphNodeViewModel> PathGraphNodes => _pathGraphNodes;

    internal bool IsAttachedNodesHasSameParent { get; private set; }
    internal bool SuspendArrowPathUpdate { get; set; }

    /// <summary>
    /// Shifts the existing path only while path updates are suspended; otherwise the method returns
    /// without moving anything.
    /// </summary>
    internal override void AddToPosition(float xChange, float yChange)
    {
        if (IsPathCalculationAllowed())
        {
            return;
        }

        _arrowPathBuilder.AddToPosition(xChange, yChange, PathRecalculated);
    }

    /// <summary>
    /// Width and height come from the spread of the path points, and the offsets shift only the
    /// origin. Example: points (10,5) and (30,25) with xOffsetAddition 2 give x 12, y 5, width 20,
    /// height 20. Min and Max throw on an empty path.
    /// </summary>
    internal override RectangleBounds GetBounds(float xOffsetAddition = 0, float yOffsetAddition = 0)
    {
        var (minX, minY, maxX, maxY) =
            (Path.Min(p => p.X), Path.Min(p => p.Y), Path.Max(p => p.X), Path.Max(p => p.Y));

        return new RectangleBounds(
            minX + xOffsetAddition, minY + yOffsetAddition, maxX - minX, maxY - minY);
    }

    /// <summary>
    /// Hides the arrow only when both ends sit in the same collapsed container; otherwise
    /// visibility is left unchanged.
    /// </summary>
    internal override void Hide() => HideIfNodesInSameCollapsedContainer();

    /// <summary>
    /// Also shows the end connector, undoing what HideIfNodesInSameCollapsedContainer hid.
    /// </summary>
    internal override void Show()
    {
        IsVisible = true;
        EndArrowConnector.Show();
    }

    internal override async Task AddToFlowchartAsync()
    {
        await base.AddToFlowchartAsync();

        await StartArrowConnector.AddToFlowchartAsync();
        await EndArrowConnector.AddToFlowchartAsync();
    }

    /// <summary>
    /// Also removes every path graph node view model and empties the list, so none of them outlives
    /// the arrow.
    /// </summary>
    internal override async Task RemoveFromFlowchartAsync()
    {
        await base.RemoveFromFlowchartAsync();

        await StartArrowConnector.RemoveFromFlowchartAsync();
        await EndArrowConnector.RemoveFromFlowchartAsync();

        foreach (var pathNode in _pathGraphNodes)
        {
            await pathNode.RemoveFromFlowchartAsync();
        }

        _pathGraphNodes.Clear();
    }

    internal void UpdateSourceNodeConnector(NodeConnectorViewModel nodeConnector) => _sourceNodeConnector = nodeConnector;

    private void SetAttachedNodeBindings(NodeViewModel? attachedNode)
    {
        if (attachedNode is not null)
        {
            attachedNode.BoundsChanged += HandleAttachedNodeBoundsChanged;
            attachedNode.PropertyChanged += HandleAttachedNodePropertyChanged;
        }
    }

    private void RemoveAttachedNodeBindings(NodeViewModel? attachedNode)
    {
        if (attachedNode is not null)
        {
            attachedNode.BoundsChanged -= HandleAttachedNodeBoundsChanged;
            attachedNode.PropertyChanged -= HandleAttachedNodePropertyChanged;
        }
    }

    /// <summary>
    /// Every rebuild passes PathRecalculated, so subscribers see each new path.
    /// </summary>
    internal void RecalculateArrowPath()
    {
        if (IsPathCalculationAllowed())
        {
            _arrowPathBuilder.RebuildPath(StartArrowConnector, EndArrowConnector, PathRecalculated);
        }
    }

    /// <summary>
    /// Only a free connector triggers a rebuild here; an attached connector follows its node
    /// through HandleAttachedNodeBoundsChanged.
    /// </summary>
    private void HandleArrowConnectorPositionChanged(object? sender, BoundsChangedEventArgs e)
    {
        if (((ArrowConnectorViewModel)sender!).AttachedNode is null && e.IsPositionChanged)
        {
            RecalculateArrowPath();
        }
    }

    private void HandleAttachedNodeBoundsChanged(object? sender, BoundsChangedEventArgs e)
    {
        // Bounds changes from nodes without a size are ignored.
        if (sender is not NodeViewModel { HasSize: true })
        {
            return;
        }

        RecalculateArrowPath();
    }

    private void HandleAttachedNodePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ZIndex))
        {
            UpdateZIndex();
        }
    }

    /// <summary>
    /// Matches graph nodes to cached view models by index: reuses and resets existing ones, creates
    /// and adds new ones, hides the slot for a null node, and hides cached view models beyond the
    /// input count. Example: 3 cached and 2 incoming leaves the third hidden.
    /// </summary>
    private async Task DisplayPathGraphNodesAsync(IEnumerable<Node>? pathGraphNodes)
    {
        if (pathGraphNodes is null)
        {
            return;
        }

        var pathGraphNodesAsList = pathGraphNodes.ToList();
        for (var i = 0; i < pathGraphNodesAsList.Count; i++)
        {
            var node = pathGraphNodesAsList.ElementAt(i);
            PathGraphNodeViewModel? pathGraphNodeViewModel = null;
            if (_pathGraphNodes.Count > i)
            {
                pathGraphNodeViewModel = _pathGraphNodes[i];
            }

            if (node is null)
            {
                pathGraphNodeViewModel?.Hide();
                continue;
            }

            if (pathGraphNodeViewModel is null)
            {
                pathGraphNodeViewModel = new PathGraphNodeViewModel(node, _flowchart);
                _pathGraphNodes.Add(pathGraphNodeViewModel);
                await pathGraphNodeViewModel.AddToFlowchartAsync();
            }
            else
            {
                pathGraphNodeViewModel.Reset(node);
                pathGraphNodeViewModel.Show();
            }
        }

        for (var i = pathGraphNodesAsList.Count; i < _pathGraphNodes.Count; i++)
        {
            _pathGraphNodes[i].Hide();
        }
    }

    /// <summary>
    /// An unattached end counts as one above the highest ZIndex in the flowchart. Example: start
    /// node at 3, free end, highest item at 7, gives max(3, 8) = 8.
    /// </summary>
    private void UpdateZIndex()
    {
        var parentStartNode = StartArrowConnector.AttachedNode;
        var parentEndNode = EndArrowConnector.AttachedNode;

        var parentStartZIndex = parentStartNode?.ZIndex ?? Flowchart.Items.Max(x => x.ZIndex) + 1;
        var parentEndZIndex = parentEndNode?.ZIndex ?? Flowchart.Items.Max(x => x.ZIndex) + 1;

        ZIndex = Math.Max(parentStartZIndex, parentEndZIndex);
    }

    private bool IsPathCalculationAllowed() => !SuspendArrowPathUpdate;

    /// <summary>
    /// Takes the last non-root, collapsed container among the start node's parents and checks that
    /// both nodes are found in its nested children or are the container itself. Without such a
    /// container the result is false.
    /// </summary>
    private bool IsAttachedNodesContainsInSameTopLevelCollapsedContainer(NodeViewModel startNode, NodeViewModel endNode)
    {
        var topLevelCollapsedContainer = startNode
            .EnumerateParents(true)
            .OfType<ContainerNodeViewModel>()
            .LastOrDefault(x => !x.IsRoot && !x.IsExpanded);
        if (topLevelCollapsedContainer is null)
        {
            return false;
        }

        var nodes = topLevelCollapsedContainer
            .EnumerateNestedChildItems()
            .Concat(Enumerable.Repeat(topLevelCollapsedContainer, 1));

        var startNodeFound = false;
        var endNodeFound = false;
        foreach (var node in nodes)
        {
            if (node == startNode)
            {
                startNodeFound = true;
            }

            if (node == endNode)
            {
                endNodeFound = true;
            }
        }

        return startNodeFound && endNodeFound;
    }

    private void UpdateIsAttachedNodesHasSameParent()
    {
        var startNode = StartArrowConnector.AttachedNode;
        var endNode = EndArrowConnector.AttachedNode;

        // With a free end the previous value of the flag is kept.
        if (startNode is null || endNode is null)
        {
            return;
        }

        // When the arrow leaves from an internal container header connector, the start node itself
        // counts as the parent, because the arrow runs inside that container.
        var startNodeParent = SourceNodeConnector is InternalContainerHeaderConnectorViewModel
            ? startNode
            : startNode.ParentContainerNode;

        var endNodeParent = endNode.ParentContainerNode;

        IsAttachedNodesHasSameParent = startNodeParent == endNodeParent;
    }

    /// <summary>
    /// On drag start only the snapshot is taken. On drag end each changed side raises an event:
    /// Attached on the new node, or Detached on the previous node when the connector was dropped
    /// free. Example: end moved from A to B raises Attached on B only; end dropped free from A
    /// raises Detached on A.
    /// </summary>
    private void CommandToInvokeConnectionChanged(bool isEndDragging)
    {
        var startNode = StartArrowConnector.AttachedNode;
        var endNode = EndArrowConnector.AttachedNode;

        if (isEndDragging)
        {
            _previousStartNode = startNode;
            _previousEndNode = endNode;
            return;
        }

        if (startNode != _previousStartNode)
        {
            var connectionAction = startNode is null ? ConnectionAction.Detached : ConnectionAction.Attached;
            var startNodeForEventInvocation = startNode ?? _previousStartNode;
            var connectionChangedEventArgs = new ConnectionChangedEventArgs(connectionAction, startNodeForEventInvocation, StartArrowConnector);

            startNodeForEventInvocation?.InvokeConnectionChangedByUser(connectionChangedEventArgs);
        }

        if (endNode != _previousEndNode)
        {
            var connectionAction = endNode is null ? ConnectionAction.Detached : ConnectionAction.Attached;
            var endNodeForEventInvocation = endNode ?? _previousEndNode;

            var connectionChangedEventArgs = new ConnectionChangedEventArgs(connectionAction, endNodeForEventInvocation, EndArrowConnector);

            endNodeForEventInvocation?.InvokeConnectionChangedByUser(connectionChangedEventArgs);
        }

        // Refreshes the snapshot so a later drag end compares against the current attachment.
        _previousStartNode = startNode;
        _previousEndNode = endNode;
    }

    /// <summary>
    /// The old node's handlers are removed before the new node's are added, so the arrow never
    /// listens to a node it has left.
    /// </summary>
    private void HandleArrowConnectorAttachedNodeChanged(object? sender, AttachedNodeChangedEventArgs e)
    {
        RemoveAttachedNodeBindings(e.OldAttachedNode);
        SetAttachedNodeBindings(e.NewAttachedNode);

        UpdateIsAttachedNodesHasSameParent();
        RecalculateArrowPath();
    }

    private void HideIfNodesInSameCollapsedContainer()
    {
        var startNode = StartArrowConnector.AttachedNode;
        var endNode = EndArrowConnector.AttachedNode;

        if (startNode is null || endNode is null)
        {
            return;
        }

        if (IsAttachedNodesContainsInSameTopLevelCollapsedContainer(startNode, endNode))
        {
            IsVisible = false;
            EndArrowConnector.Hide();
        }
    }
}
