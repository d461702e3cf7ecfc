// Stand-in for Roy_T.AStar (not served by any registry): written from the flowchart's callers.
using System.Numerics;

namespace Roy_T.AStar.Graphs;

/// <summary>
/// A point of the search graph with its outgoing edges.
/// </summary>
public sealed class Node
{
    public Node(Vector2 position)
    {
        Position = position;
    }

    public Vector2 Position { get; }

    public IList<Edge> Outgoing { get; } = new List<Edge>();

    /// <summary>
    /// Adds a one-way edge to <paramref name="node"/> that costs <paramref name="cost"/> to take.
    /// </summary>
    public void Connect(Node node, float cost) => Outgoing.Add(new Edge(this, node, cost));

    public override string ToString() => $"({Position.X}, {Position.Y})";
}
