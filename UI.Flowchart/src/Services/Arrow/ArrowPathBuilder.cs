using System.Collections.ObjectModel;
using System.Numerics;
using Roy_T.AStar.Graphs;
using Roy_T.AStar.Paths;
using UI.Flowchart.Extensions;
using UI.Flowchart.Models;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.Services.Arrow;

/// <summary>
/// Builds an arrow's orthogonal path between its two ends. The search graph is the grid of the
/// axis points that the ends' node connectors give (the connector's line on the step's edge and
/// 10 units around the step), without the points and segments that lie on the attached steps, and
/// A* finds the cheapest route on it. Each point has a horizontal and a vertical graph node, and
/// passing from one to the other is a turn that costs extra, so of routes of one length the one
/// with the fewest turns wins.
/// </summary>
internal sealed class ArrowPathBuilder
{
    private const float TurnCost = 1f;
    private readonly PathFinder _pathFinder = new();
    private List<Vector2> _path = new();

    internal ArrowPathBuilder(ArrowConnectorViewModel startArrowConnector, ArrowConnectorViewModel endArrowConnector)
    {
        RebuildPath(startArrowConnector, endArrowConnector, null);
    }

    internal ReadOnlyCollection<Vector2> Path => _path.AsReadOnly();

    internal void AddToPosition(float xChange, float yChange, EventHandler<IEnumerable<Vector2>>? pathRecalculated)
    {
        var change = new Vector2(xChange, yChange);
        _path = _path.Select(x => x + change).ToList();
        pathRecalculated?.Invoke(this, Path);
    }

    internal void RebuildPath(
        ArrowConnectorViewModel startArrowConnector,
        ArrowConnectorViewModel endArrowConnector,
        EventHandler<IEnumerable<Vector2>>? pathRecalculated)
    {
        var startNodeConnector = GetNodeConnector(startArrowConnector, endArrowConnector);
        var endNodeConnector = GetNodeConnector(endArrowConnector, startArrowConnector);
        var startPoint = GetPathEndPoint(startArrowConnector, startNodeConnector);
        var endPoint = GetPathEndPoint(endArrowConnector, endNodeConnector);

        var xAxisPoints = new List<float> { startPoint.X, endPoint.X };
        var yAxisPoints = new List<float> { startPoint.Y, endPoint.Y };
        foreach (var nodeConnector in new[] { startNodeConnector, endNodeConnector }.OfType<NodeConnectorViewModel>())
        {
            xAxisPoints.AddRange(nodeConnector.RepositionService.GetArrowPathGraphXAxisPoint());
            yAxisPoints.AddRange(nodeConnector.RepositionService.GetArrowPathGraphYAxisPoint());
        }

        var obstacles = GetObstacles(startArrowConnector, endArrowConnector);
        var path = FindPath(startPoint, endPoint, xAxisPoints, yAxisPoints, obstacles)
                   // With no route around the steps, one corner joins the ends.
                   ?? [startPoint, new Vector2(endPoint.X, startPoint.Y), endPoint];

        _path = RemoveRedundantPoints(path);
        pathRecalculated?.Invoke(startArrowConnector.Arrow, Path);
    }

    /// <summary>
    /// The start leaves by the arrow's source connector. Any other attached end enters its step by
    /// the side connector nearest to the opposite end. A free end has none.
    /// </summary>
    private static NodeConnectorViewModel? GetNodeConnector(ArrowConnectorViewModel arrowConnector, ArrowConnectorViewModel oppositeConnector)
    {
        var node = arrowConnector.AttachedNode;
        if (node is null)
        {
            return null;
        }

        var sourceNodeConnector = arrowConnector.Arrow.SourceNodeConnector;
        if (arrowConnector.IsStart && sourceNodeConnector.ParentNode == node)
        {
            return sourceNodeConnector;
        }

        var target = GetReferencePoint(oppositeConnector);
        return node.NodeConnectors
            .Where(x => x is not InternalContainerHeaderConnectorViewModel)
            .MinBy(x => Vector2.Distance(x.RepositionService.GetPosition(), target));
    }

    private static Vector2 GetReferencePoint(ArrowConnectorViewModel arrowConnector)
    {
        var node = arrowConnector.AttachedNode;
        if (node is null)
        {
            return arrowConnector.Position;
        }

        var sourceNodeConnector = arrowConnector.Arrow.SourceNodeConnector;
        return arrowConnector.IsStart && sourceNodeConnector.ParentNode == node
            ? GetAnchorPoint(sourceNodeConnector)
            : new Vector2(node.X + node.Width / 2, node.Y + node.Height / 2);
    }

    private static Vector2 GetPathEndPoint(ArrowConnectorViewModel arrowConnector, NodeConnectorViewModel? nodeConnector) =>
        nodeConnector is null ? arrowConnector.Position : GetAnchorPoint(nodeConnector);

    /// <summary>
    /// The middle axis points of a connector lie on the step's edge in line with the connector.
    /// </summary>
    private static Vector2 GetAnchorPoint(NodeConnectorViewModel nodeConnector) =>
        new(nodeConnector.RepositionService.GetArrowPathGraphXAxisPoint().ElementAt(1),
            nodeConnector.RepositionService.GetArrowPathGraphYAxisPoint().ElementAt(1));

    /// <summary>
    /// The attached steps, except a container that holds the other end's step: an arrow from its
    /// header runs inside it.
    /// </summary>
    private static List<RectangleBounds> GetObstacles(ArrowConnectorViewModel startArrowConnector, ArrowConnectorViewModel endArrowConnector)
    {
        var nodes = new[] { startArrowConnector.AttachedNode, endArrowConnector.AttachedNode };
        return nodes
            .Where(node => node is { HasSize: true } &&
                           !nodes.Any(other => other is not null && other != node && other.EnumerateParents(false).Contains(node)))
            .Select(node => node!.GetBounds())
            .ToList();
    }

    private List<Vector2>? FindPath(
        Vector2 startPoint,
        Vector2 endPoint,
        IEnumerable<float> xAxisPoints,
        IEnumerable<float> yAxisPoints,
        List<RectangleBounds> obstacles)
    {
        Vector2[] ends = [startPoint, endPoint];
        var xs = xAxisPoints.Distinct().Order().ToList();
        var ys = yAxisPoints.Distinct().Order().ToList();

        var graph = new Dictionary<Vector2, (Node Horizontal, Node Vertical)>();
        foreach (var x in xs)
        {
            foreach (var y in ys)
            {
                var point = new Vector2(x, y);
                if (!ends.Contains(point) && obstacles.Any(r => x >= r.X && x <= r.Right && y >= r.Y && y <= r.Bottom))
                {
                    continue;
                }

                var horizontal = new Node(point);
                var vertical = new Node(point);
                var turnCost = ends.Contains(point) ? 0 : TurnCost;
                horizontal.Connect(vertical, turnCost);
                vertical.Connect(horizontal, turnCost);
                graph[point] = (horizontal, vertical);
            }
        }

        foreach (var y in ys)
        {
            for (var i = 0; i < xs.Count - 1; i++)
            {
                ConnectIfFree(graph, new Vector2(xs[i], y), new Vector2(xs[i + 1], y), true, obstacles, ends);
            }
        }

        foreach (var x in xs)
        {
            for (var i = 0; i < ys.Count - 1; i++)
            {
                ConnectIfFree(graph, new Vector2(x, ys[i]), new Vector2(x, ys[i + 1]), false, obstacles, ends);
            }
        }

        var nodes = _pathFinder.FindPath(graph[startPoint].Horizontal, graph[endPoint].Horizontal);
        return nodes.Count == 0 ? null : nodes.Select(x => x.Position).ToList();
    }

    private static void ConnectIfFree(
        Dictionary<Vector2, (Node Horizontal, Node Vertical)> graph,
        Vector2 from,
        Vector2 to,
        bool isHorizontal,
        List<RectangleBounds> obstacles,
        Vector2[] ends)
    {
        if (!graph.TryGetValue(from, out var fromNodes) || !graph.TryGetValue(to, out var toNodes) ||
            obstacles.Any(r => IsSegmentOnRectangle(from, to, r, ends)))
        {
            return;
        }

        var (a, b) = isHorizontal ? (fromNodes.Horizontal, toNodes.Horizontal) : (fromNodes.Vertical, toNodes.Vertical);
        var cost = Vector2.Distance(from, to);
        a.Connect(b, cost);
        b.Connect(a, cost);
    }

    /// <summary>
    /// A segment may touch a step only at a path end on its edge; running along or through the
    /// step is blocked.
    /// </summary>
    private static bool IsSegmentOnRectangle(Vector2 from, Vector2 to, RectangleBounds r, Vector2[] ends)
    {
        var (low, high) = from.Y == to.Y
            ? (MathF.Max(MathF.Min(from.X, to.X), r.X), MathF.Min(MathF.Max(from.X, to.X), r.Right))
            : (MathF.Max(MathF.Min(from.Y, to.Y), r.Y), MathF.Min(MathF.Max(from.Y, to.Y), r.Bottom));
        var isAcross = from.Y == to.Y
            ? from.Y >= r.Y && from.Y <= r.Bottom
            : from.X >= r.X && from.X <= r.Right;

        if (!isAcross || low > high)
        {
            return false;
        }

        var touchPoint = from.Y == to.Y ? new Vector2(low, from.Y) : new Vector2(from.X, low);
        return low < high || !ends.Contains(touchPoint);
    }

    /// <summary>
    /// Drops repeated points and the middle one of three on one line, leaving the corners.
    /// </summary>
    private static List<Vector2> RemoveRedundantPoints(List<Vector2> path)
    {
        var result = new List<Vector2>();
        foreach (var point in path)
        {
            if (result.Count > 0 && result[^1] == point)
            {
                continue;
            }

            if (result.Count > 1 &&
                ((result[^2].X == result[^1].X && result[^1].X == point.X) ||
                 (result[^2].Y == result[^1].Y && result[^1].Y == point.Y)))
            {
                result[^1] = point;
                continue;
            }

            result.Add(point);
        }

        return result;
    }
}
