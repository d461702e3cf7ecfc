/*
 * Point of an arrow's path graph, shown as a flowchart item. It copies the graph node's position
 * and then moves on its own when the item is shifted.
 */
using ReactiveUI.Fody.Helpers;
using Roy_T.AStar.Graphs;
using UI.Flowchart.Models;

namespace UI.Flowchart.ViewModels;

/// <summary>
/// One point of an arrow's path graph, shown while the arrow displays its graph.
/// </summary>
internal sealed class PathGraphNodeViewModel : FlowchartItemViewModel
{
    public PathGraphNodeViewModel(Node node, FlowchartViewModel flowchart)
        : base(flowchart)
    {
        Reset(node);
    }

    [Reactive]
    public float X { get; private set; }

    [Reactive]
    public float Y { get; private set; }

    /// <summary>
    /// Copies the graph node's position again, discarding any moves made since.
    /// </summary>
    internal void Reset(Node node)
    {
        X = node.Position.X;
        Y = node.Position.Y;
    }

    internal override void AddToPosition(float xChange, float yChange)
    {
        X += xChange;
        Y += yChange;
    }

    /// <summary>
    /// A zero-size rectangle at the point, shifted by the offsets; for X 10 and an offset of 5, its
    /// left edge is 15.
    /// </summary>
    internal override RectangleBounds GetBounds(float xOffsetAddition = 0, float yOffsetAddition = 0) =>
        new(X + xOffsetAddition, Y + yOffsetAddition, 0, 0);
}
