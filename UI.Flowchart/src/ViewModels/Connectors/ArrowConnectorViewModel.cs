using System.Numerics;
using System.Reactive.Disposables;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using UI.Flowchart.Models;
using UI.Flowchart.Services.Connectors.ArrowConnector;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.ViewModels.Connectors;

/// <summary>
/// One end of an arrow. While dragged it follows the mouse and attaches to the topmost step under
/// it; while attached it sits at the arrow path's end.
/// </summary>
public sealed class ArrowConnectorViewModel : FlowchartItemViewModel
{
    private const float Size = 10;
    private readonly ArrowConnectorRepositionService _repositionService;
    private NodeViewModel? _attachedNode;

    public ArrowConnectorViewModel(ArrowViewModel arrow, bool isStart, FlowchartViewModel flowchart)
        : base(flowchart)
    {
        Arrow = arrow;
        IsStart = isStart;
        _repositionService = new ArrowConnectorRepositionService(this);

        this.WhenActivated(d =>
        {
            _repositionService.Activate(d);
            Disposable.Create(_repositionService.Deactivate)
                .DisposeWith(d);
        });
    }

    public event EventHandler<AttachedNodeChangedEventArgs>? AttachedNodeChanged;

    public ArrowViewModel Arrow { get; }

    public bool IsStart { get; }

    /// <summary>
    /// Set while the user drags this end. When a drag of the arrow's end ends, the steps are told
    /// what was attached or detached.
    /// </summary>
    [Reactive]
    public bool IsDragging { get; set; }

    [Reactive]
    public float X { get; private set; }

    [Reactive]
    public float Y { get; private set; }

    public NodeViewModel? AttachedNode => _repositionService.AttachedNode;

    public ArrowConnectorViewModel OppositeConnector => IsStart ? Arrow.EndArrowConnector : Arrow.StartArrowConnector;

    internal Vector2 Position => new(X, Y);

    /// <summary>
    /// Moves this end with the mouse during a drag, attaching and detaching it on the way.
    /// </summary>
    public void MoveOnDrag(Vector2 mousePos) => _repositionService.MoveOnDrag(mousePos);

    internal void Attach(NodeViewModel node) => _repositionService.Attach(node);

    internal void UpdateAttachedNode()
    {
        var oldAttachedNode = _attachedNode;
        _attachedNode = _repositionService.AttachedNode;
        if (oldAttachedNode == _attachedNode)
        {
            return;
        }

        this.RaisePropertyChanged(nameof(AttachedNode));
        AttachedNodeChanged?.Invoke(this, new AttachedNodeChangedEventArgs(oldAttachedNode, _attachedNode));
    }

    internal void UpdatePosition()
    {
        var position = _repositionService.CenterPosOnCanvas;
        if (position == Position)
        {
            return;
        }

        X = position.X;
        Y = position.Y;
        RaiseBoundsChanged(new BoundsChangedEventArgs(true, false));
    }

    /// <summary>
    /// An attached end follows the arrow's path and a free one the mouse, so a canvas shift moves
    /// neither directly.
    /// </summary>
    internal override void AddToPosition(float xChange, float yChange)
    {
    }

    internal override RectangleBounds GetBounds(float xOffsetAddition = 0, float yOffsetAddition = 0) =>
        new(X - Size / 2 + xOffsetAddition, Y - Size / 2 + yOffsetAddition, Size, Size);

    internal override async Task RemoveFromFlowchartAsync()
    {
        await base.RemoveFromFlowchartAsync();
        _repositionService.Detach();
    }
}
