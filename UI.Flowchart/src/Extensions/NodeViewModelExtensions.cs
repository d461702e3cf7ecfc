using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.Extensions;

public static class NodeViewModelExtensions
{
    /// <summary>
    /// The containers above a step, nearest first up to the root, led by the step itself when
    /// includeSelf is set.
    /// </summary>
    public static IEnumerable<NodeViewModel> EnumerateParents(this NodeViewModel node, bool includeSelf)
    {
        if (includeSelf)
        {
            yield return node;
        }

        for (NodeViewModel? parent = node.ParentContainerNode; parent is not null; parent = parent.ParentContainerNode)
        {
            yield return parent;
        }
    }

    /// <summary>
    /// Every step inside a container at any depth, each nested container before its own children.
    /// </summary>
    public static IEnumerable<NodeViewModel> EnumerateNestedChildItems(this ContainerNodeViewModel container)
    {
        foreach (var child in container.Children)
        {
            yield return child;

            if (child is ContainerNodeViewModel childContainer)
            {
                foreach (var nestedChild in childContainer.EnumerateNestedChildItems())
                {
                    yield return nestedChild;
                }
            }
        }
    }
}
