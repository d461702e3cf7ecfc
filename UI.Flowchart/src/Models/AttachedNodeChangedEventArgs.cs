/*
 * Event data with the node attached before a change and the node attached after it; either may be
 * null for none.
 */
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Models;

public sealed class AttachedNodeChangedEventArgs : EventArgs
{
    public AttachedNodeChangedEventArgs(NodeViewModel? oldAttachedNode, NodeViewModel? newAttachedNode)
    {
        OldAttachedNode = oldAttachedNode;
        NewAttachedNode = newAttachedNode;
    }

    public NodeViewModel? OldAttachedNode { get; }

    public NodeViewModel? NewAttachedNode { get; }
}
