using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using UI.Flowchart.Extensions;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using VALVINOR.Logic;

namespace UI.Flowchart.ViewModels.StepNodes.Containers;

/// <summary>
/// A step that holds other steps under its header. Collapsing it hides the steps inside and the
/// arrows between them. The root container holds the whole script and never counts as collapsed.
/// </summary>
public class ContainerNodeViewModel : NodeViewModel
{
    private readonly List<NodeViewModel> _children;

    public ContainerNodeViewModel(AbstractStep? step, FlowchartViewModel flowchart, bool isRoot = false)
        : base(step, flowchart)
    {
        _children = new List<NodeViewModel>();
        IsRoot = isRoot;
        IsExpanded = true;
        // One arrow leaves by the outer connectors and one from the header into the container.
        OutputConnectionsLimit = 2;
        AddNodeConnector(new InternalContainerHeaderConnectorViewModel(this, flowchart));

        this.WhenAnyValue(x => x.IsExpanded)
            .Skip(1)
            .Subscribe(_ => UpdateNestedItemsVisibility());
    }

    [Reactive]
    public bool IsExpanded { get; set; }

    public bool IsRoot { get; }

    public float HeaderHeight { get; set; } = 40;

    public IReadOnlyList<NodeViewModel> Children => _children;

    public void AddChild(NodeViewModel node)
    {
        _children.Add(node);
        node.ParentContainerNode = this;
    }

    private void UpdateNestedItemsVisibility()
    {
        // A step inside shows only while every container from it up to this one is expanded.
        foreach (var node in this.EnumerateNestedChildItems())
        {
            var isShown = IsExpanded && node
                .EnumerateParents(false)
                .TakeWhile(x => x != this)
                .OfType<ContainerNodeViewModel>()
                .All(x => x.IsExpanded);

            if (isShown)
            {
                node.Show();
            }
            else
            {
                node.Hide();
            }
        }

        // Each arrow hides itself while both its ends are in one collapsed container.
        foreach (var arrow in Flowchart.Items.OfType<ArrowViewModel>().ToList())
        {
            if (IsExpanded)
            {
                arrow.Show();
            }

            arrow.Hide();
        }
    }
}
