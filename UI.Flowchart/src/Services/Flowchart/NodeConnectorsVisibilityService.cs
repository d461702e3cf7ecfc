/*
 * Shows node connectors on at most two nodes and hides the rest. On a change to one of four item
 * properties, it rescans every item and rewrites each connector's IsVisible. Activate and
 * Deactivate add and remove the handler.
 */
using System.ComponentModel;
using System.Reactive.Disposables;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Services.Flowchart;

internal sealed class NodeConnectorsVisibilityService
{
    /// <summary>
    /// OrderByDescending is stable, so nodes with equal ZIndex are taken in item order.
    /// </summary>
    private const int StepsWithVisibleConnectorsCount = 2;

    private readonly FlowchartViewModel _flowchart;

    internal NodeConnectorsVisibilityService(FlowchartViewModel flowchart)
    {
        _flowchart = flowchart;
    }

    internal void Activate(CompositeDisposable d)
    {
        _flowchart.ItemPropertyChanged += HandleItemPropertyChanged;
    }

    internal void Deactivate()
    {
        _flowchart.ItemPropertyChanged -= HandleItemPropertyChanged;
    }

    private void HandleItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // IsVisible is not among these names, so the writes below trigger no rescan.
        if (e.PropertyName == nameof(NodeViewModel.IsMouseNearStep) ||
            e.PropertyName == nameof(ViewModels.StepNodes.Containers.ContainerNodeViewModel.IsExpanded) ||
            e.PropertyName == nameof(ViewModels.Connectors.NodeConnectors.NodeConnectorViewModel.IsMouseDown) ||
            e.PropertyName == nameof(ViewModels.Connectors.NodeConnectors.NodeConnectorViewModel.IsParentNodeHasOutputConnectionFromSameSourceType))
        {
            UpdateNodeConnectorsVisibilityState(_flowchart.Items);
        }
    }

    private void UpdateNodeConnectorsVisibilityState(IReadOnlyCollection<FlowchartItemViewModel> items)
    {
        IEnumerable<NodeViewModel> nodes = items
            .OfType<NodeViewModel>();
        // A node qualifies when the cursor is near it or one of its connectors is pressed, and its
        // output limit is not reached.
        IEnumerable<NodeViewModel> showConnectorsNodes = nodes
            .Where(x => (x.IsMouseNearStep || x.NodeConnectors.Any(a => a.IsMouseDown)) && !x.IsOutputConnectionsLimitReached())
            .OrderByDescending(x => x.ZIndex)
            .Take(StepsWithVisibleConnectorsCount);
        foreach (var connector in showConnectorsNodes
                     .SelectMany(x => x.NodeConnectors))
        {
            SetNodeConnectorVisibilityState(connector);
        }
        // The query is lazy, so Except evaluates it again.
        IEnumerable<NodeViewModel> hideConnectorsNodes = nodes
            .Except(showConnectorsNodes);
        foreach (var connector in hideConnectorsNodes
                     .SelectMany(n => n.NodeConnectors))
        {
            connector.IsVisible = false;
        }
    }

    private void SetNodeConnectorVisibilityState(ViewModels.Connectors.NodeConnectors.NodeConnectorViewModel connector)
    {
        // A pressed connector is always shown. Otherwise it needs a visible parent and no existing
        // output from the same source type.
        connector.IsVisible = (connector.ParentNode.IsVisible && !connector.IsParentNodeHasOutputConnectionFromSameSourceType) || connector.IsMouseDown;
        if (connector is ViewModels.Connectors.NodeConnectors.InternalContainerHeaderConnectorViewModel internalContainerHeaderConnectorViewModel)
        {
            // These connectors also need an expanded container. The cast assumes the parent is a
            // container node and throws otherwise.
            internalContainerHeaderConnectorViewModel.IsVisible = internalContainerHeaderConnectorViewModel.IsVisible
                                                                  && ((ViewModels.StepNodes.Containers.ContainerNodeViewModel)internalContainerHeaderConnectorViewModel.ParentNode).IsExpanded;
        }
    }
}
