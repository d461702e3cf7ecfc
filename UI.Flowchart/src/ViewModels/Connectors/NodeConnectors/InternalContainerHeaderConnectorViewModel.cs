using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.ViewModels.Connectors.NodeConnectors;

/// <summary>
/// The connector just below a container's header, inside the container. Its arrow leads to the
/// first step inside.
/// </summary>
public sealed class InternalContainerHeaderConnectorViewModel : NodeConnectorViewModel
{
    public InternalContainerHeaderConnectorViewModel(ContainerNodeViewModel container, FlowchartViewModel flowchart)
        : base(container, NodeSide.Bottom, 0, flowchart, true)
    {
    }
}
