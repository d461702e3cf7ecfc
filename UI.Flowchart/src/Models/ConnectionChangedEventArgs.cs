using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Models;

/// <summary>
/// An arrow end that the user attached to a step or detached from it.
/// </summary>
public sealed class ConnectionChangedEventArgs : EventArgs
{
    public ConnectionChangedEventArgs(ConnectionAction connectionAction, NodeViewModel? node, ArrowConnectorViewModel arrowConnector)
    {
        ConnectionAction = connectionAction;
        Node = node;
        ArrowConnector = arrowConnector;
    }

    public ConnectionAction ConnectionAction { get; }

    public NodeViewModel? Node { get; }

    public ArrowConnectorViewModel ArrowConnector { get; }
}
