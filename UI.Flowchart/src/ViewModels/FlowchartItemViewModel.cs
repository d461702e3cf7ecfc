/*
 * Provides the state shared by every item drawn on a flowchart: visibility, selection, ZIndex and
 * a bounds-changed event that subclasses raise. The item adds itself to and removes itself from
 * the owning FlowchartViewModel. Selection goes through SelectCommand, whose argument says whether
 * multi-select is active.
 */
using System.Reactive;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using UI.Flowchart.Models;

namespace UI.Flowchart.ViewModels;

public abstract class FlowchartItemViewModel : ReactiveObject, IActivatableViewModel
{
    protected readonly FlowchartViewModel _flowchart;

    protected FlowchartItemViewModel(FlowchartViewModel flowchart)
    {
        _flowchart = flowchart;
        Activator = new ViewModelActivator();
        IsVisible = true;
        SelectCommand = ReactiveCommand.Create<bool>(CommandToSelect);
    }

    /// <summary>
    /// Raised only through RaiseBoundsChanged, which derived classes call.
    /// </summary>
    public event EventHandler<BoundsChangedEventArgs>? BoundsChanged;
    public ViewModelActivator Activator { get; }

    [Reactive]
    public bool IsVisible { get; set; }

    [Reactive]
    public bool IsSelected { get; private set; }

    /// <summary>
    /// Observed through PropertyChanged, for example by arrows that follow the ZIndex of their
    /// attached nodes.
    /// </summary>
    [Reactive]
    public int ZIndex { get; internal set; }

    public bool IsDisplayed { get; set; }

    public ReactiveCommand<bool, Unit> SelectCommand { get; set; }

    internal virtual bool Display => true;

    internal bool HighDisplayPriorityOnAddition { get; set; }

    internal bool RemovedFromFlowchart { get; private set; }

    internal FlowchartViewModel Flowchart => _flowchart;

    public void Select() => IsSelected = true;

    public void Deselect() => IsSelected = false;

    internal virtual void Hide() => IsVisible = false;

    internal virtual void Show() => IsVisible = true;

    internal virtual async Task AddToFlowchartAsync() => await _flowchart.AddItemToFlowchartAsync(this);

    /// <summary>
    /// The flag is set only after the flowchart has finished removing the item.
    /// </summary>
    internal virtual async Task RemoveFromFlowchartAsync()
    {
        await _flowchart.RemoveItemFromFlowchartAsync(this);
        RemovedFromFlowchart = true;
    }

    internal abstract void AddToPosition(float xChange, float yChange);

    internal abstract RectangleBounds GetBounds(float xOffsetAddition = 0, float yOffsetAddition = 0);

    private protected void RaiseBoundsChanged(BoundsChangedEventArgs eventArgs) =>
        BoundsChanged?.Invoke(this, eventArgs);

    /// <summary>
    /// With multi-select, clicking a selected item deselects it; without it, every other item is
    /// deselected before this one is selected.
    /// </summary>
    private void CommandToSelect(bool isMultiSelect)
    {
        if (IsSelected && isMultiSelect)
        {
            IsSelected = false;
            return;
        }

        if (!isMultiSelect)
        {
            _flowchart.DeselectAllExceptOneItem(this);
        }

        IsSelected = true;
    }
}
