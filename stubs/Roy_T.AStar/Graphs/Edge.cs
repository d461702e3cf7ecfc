// Stand-in for Roy_T.AStar (not served by any registry): written from the flowchart's callers.
namespace Roy_T.AStar.Graphs;

public sealed record Edge(Node Start, Node End, float Cost);
