/*
 * Builders shared by the flowchart tests. They create an already activated flowchart and add plain
 * or container nodes, each wrapping a new comment step with a given size, position and optional
 * parent. They also pick a node's ordinary connector on a side.
 */
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;
using VALVINOR.Logic;

namespace Program.Tests.Flowchart;

internal static class FlowchartTestSteps
{
    internal static FlowchartViewModel NewActiveFlowchart(UI.Flowchart.Services.CanvasShiftDirection.DirectionCalculator? calculator = null)
    {
        var flowchart = calculator is null ? new FlowchartViewModel() : new FlowchartViewModel(calculator);
        flowchart.Activator.Activate();
        return flowchart;
    }

    /// <summary>
    /// Skips the container header connector. First throws if the side has no other connector.
    /// </summary>
    internal static NodeConnectorViewModel Connector(NodeViewModel node, NodeSide side) =>
        node.NodeConnectors.First(x => x.Side == side && x is not InternalContainerHeaderConnectorViewModel);

    internal static async Task<NodeViewModel> AddStepAsync(this FlowchartViewModel flowchart, float x, float y,
        float width = 100, float height = 50, ContainerNodeViewModel? parent = null)
    {
        var node = new NodeViewModel(new CommentStep(), flowchart);
        await flowchart.AddAsync(node, x, y, width, height, parent);
        return node;
    }

    internal static async Task<ContainerNodeViewModel> AddContainerAsync(this FlowchartViewModel flowchart, float x, float y,
        float width, float height, ContainerNodeViewModel? parent = null)
    {
        var container = new ContainerNodeViewModel(new CommentStep(), flowchart);
        await flowchart.AddAsync(container, x, y, width, height, parent);
        return container;
    }

    private static async Task AddAsync(this FlowchartViewModel flowchart, NodeViewModel node, float x, float y,
        float width, float height, ContainerNodeViewModel? parent)
    {
        // Size and position are set before the node joins its parent and the flowchart, so it is
        // added with its final bounds.
        node.SetSize(width, height);
        node.SetPosition(x, y);
        parent?.AddChild(node);
        await flowchart.AddNodeAsync(node);
    }
}
