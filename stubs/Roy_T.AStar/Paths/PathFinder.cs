// Stand-in for Roy_T.AStar (not served by any registry): written from the flowchart's callers.
using System.Numerics;
using Roy_T.AStar.Graphs;

namespace Roy_T.AStar.Paths;

/// <summary>
/// A* search over <see cref="Node"/> graphs. The straight-line distance between positions is the
/// heuristic, so edge costs must be at least the distance they cover.
/// </summary>
public sealed class PathFinder
{
    /// <summary>
    /// The cheapest chain of nodes from <paramref name="start"/> to <paramref name="goal"/>, both
    /// included, or an empty list when the goal cannot be reached.
    /// </summary>
    public IReadOnlyList<Node> FindPath(Node start, Node goal)
    {
        var open = new PriorityQueue<Node, float>();
        var costSoFar = new Dictionary<Node, float> { [start] = 0 };
        var cameFrom = new Dictionary<Node, Node>();
        var closed = new HashSet<Node>();
        open.Enqueue(start, Vector2.Distance(start.Position, goal.Position));

        while (open.TryDequeue(out var current, out _))
        {
            if (current == goal)
            {
                return Reconstruct(cameFrom, goal);
            }

            if (!closed.Add(current))
            {
                continue;
            }

            foreach (var edge in current.Outgoing)
            {
                var cost = costSoFar[current] + edge.Cost;
                if (closed.Contains(edge.End) || (costSoFar.TryGetValue(edge.End, out var known) && known <= cost))
                {
                    continue;
                }

                costSoFar[edge.End] = cost;
                cameFrom[edge.End] = current;
                open.Enqueue(edge.End, cost + Vector2.Distance(edge.End.Position, goal.Position));
            }
        }

        return Array.Empty<Node>();
    }

    private static List<Node> Reconstruct(Dictionary<Node, Node> cameFrom, Node goal)
    {
        var path = new List<Node> { goal };
        for (var node = goal; cameFrom.TryGetValue(node, out var previous); node = previous)
        {
            path.Add(previous);
        }

        path.Reverse();
        return path;
    }
}
