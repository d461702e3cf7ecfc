using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Numerics;
using System.Reactive.Disposables;
using ReactiveUI;
using UI.Flowchart.Services.CanvasShiftDirection;
using UI.Flowchart.Services.Flowchart;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.ViewModels;

/// <summary>
/// The flowchart: its items (steps, their connectors, arrows and arrow ends), their selection, the
/// connectors' visibility and the canvas shift while a drag nears the viewport's edge. Items are
/// active while they are on an active flowchart.
/// </summary>
public sealed class FlowchartViewModel : ReactiveObject, IActivatableViewModel
{
    private readonly ObservableCollection<FlowchartItemViewModel> _items;
    private readonly NodeConnectorsVisibilityService _nodeConnectorsVisibilityService;
    private bool _isActive;

    public FlowchartViewModel()
        : this(new StraightDirectionCalculator())
    {
    }

    public FlowchartViewModel(DirectionCalculator canvasShiftDirectionCalculator)
    {
        _items = new ObservableCollection<FlowchartItemViewModel>();
        Items = new ReadOnlyObservableCollection<FlowchartItemViewModel>(_items);
        _nodeConnectorsVisibilityService = new NodeConnectorsVisibilityService(this);
        CanvasShiftDirectionCalculator = canvasShiftDirectionCalculator;
        Activator = new ViewModelActivator();

        this.WhenActivated(d =>
        {
            _isActive = true;
            _nodeConnectorsVisibilityService.Activate(d);
            foreach (var item in _items.ToList())
            {
                item.Activator.Activate();
            }

            Disposable.Create(() =>
            {
                _isActive = false;
                _nodeConnectorsVisibilityService.Deactivate();
                foreach (var item in _items.ToList())
                {
                    item.Activator.Deactivate();
                }
            })
                .DisposeWith(d);
        });
    }

    /// <summary>
    /// A property of any item changed; the sender is the item.
    /// </summary>
    public event PropertyChangedEventHandler? ItemPropertyChanged;

    public ViewModelActivator Activator { get; }

    public ReadOnlyObservableCollection<FlowchartItemViewModel> Items { get; }

    public IEnumerable<NodeViewModel> Nodes => _items.OfType<NodeViewModel>();

    public DirectionCalculator CanvasShiftDirectionCalculator { get; }

    /// <summary>
    /// Puts a step and its connectors on the flowchart, above the steps already there.
    /// </summary>
    public Task AddNodeAsync(NodeViewModel node) => node.AddToFlowchartAsync();

    public void SetViewportSize(float width, float height) =>
        CanvasShiftDirectionCalculator.SetViewportSize(width, height);

    /// <summary>
    /// Called on each rendered frame while something is dragged, with the mouse position in the
    /// viewport. Near an edge every item moves away from it, faster the nearer the edge, and the
    /// shift eases off once the mouse leaves the edge band. Returns the shift applied.
    /// </summary>
    public Vector2 ShiftCanvasOnDrag(Vector2? viewportMousePos, TimeSpan renderingTime)
    {
        CanvasShiftDirectionCalculator.SetViewportMousePos(viewportMousePos);
        var shift = CanvasShiftDirectionCalculator.ComputeDirection(renderingTime);
        if (shift != Vector2.Zero)
        {
            ShiftCanvas(shift.X, shift.Y);
        }

        return shift;
    }

    internal Task AddItemToFlowchartAsync(FlowchartItemViewModel item)
    {
        // A new step goes above every step already there.
        if (item is NodeViewModel)
        {
            item.ZIndex = Nodes.Select(x => x.ZIndex).DefaultIfEmpty(-1).Max() + 1;
        }

        _items.Add(item);
        item.PropertyChanged += HandleItemPropertyChanged;
        if (_isActive)
        {
            item.Activator.Activate();
        }

        return Task.CompletedTask;
    }

    internal Task RemoveItemFromFlowchartAsync(FlowchartItemViewModel item)
    {
        if (!_items.Remove(item))
        {
            return Task.CompletedTask;
        }

        item.PropertyChanged -= HandleItemPropertyChanged;
        if (_isActive)
        {
            item.Activator.Deactivate();
        }

        return Task.CompletedTask;
    }

    internal void DeselectAllExceptOneItem(FlowchartItemViewModel item)
    {
        foreach (var other in _items.Where(x => x != item))
        {
            other.Deselect();
        }
    }

    private void ShiftCanvas(float xChange, float yChange)
    {
        // Arrows move their path along instead of rebuilding it for every step that moves.
        var arrows = _items.OfType<ArrowViewModel>().ToList();
        foreach (var arrow in arrows)
        {
            arrow.SuspendArrowPathUpdate = true;
        }

        foreach (var item in _items.ToList())
        {
            item.AddToPosition(xChange, yChange);
        }

        foreach (var arrow in arrows)
        {
            arrow.SuspendArrowPathUpdate = false;
        }
    }

    private void HandleItemPropertyChanged(object? sender, PropertyChangedEventArgs e) =>
        ItemPropertyChanged?.Invoke(sender, e);
}
