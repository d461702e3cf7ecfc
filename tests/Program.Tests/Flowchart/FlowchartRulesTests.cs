/*
 * Rule tests for flowchart geometry and behaviour, mostly table driven, all built with the shared
 * helpers. They check where a connector sits relative to its side, which connectors hide, and the
 * shape of routed arrow paths. They also check which step a dragged arrow end may attach to, what
 * stays visible through nested collapses, and how both canvas-shift calculators turn a mouse near
 * the edge into a per-frame shift. Two private geometry checks back the path test: one strict for
 * interiors, one inclusive for edges.
 */
using System.Numerics;
using UI.Flowchart.Enums;
using UI.Flowchart.Models;
using UI.Flowchart.Services.CanvasShiftDirection;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.StepNodes;
using Xunit;
using static Program.Tests.Flowchart.FlowchartTestSteps;

namespace Program.Tests.Flowchart;

public class FlowchartRulesTests
{
    /// <summary>
    /// The step is 80 by 60 at (100, 50), centred on (140, 80). The cases put connectors 13 units
    /// outside their side and 20 units apart per index. Left 0 is (100 - 13, 80) = (87, 80) and
    /// Left 1 is 20 lower at y 100. Top -1 is 20 left of centre at (120, 37). Bottom 2 is 40 right
    /// of centre and 13 below the bottom edge at 110, giving (180, 123).
    /// </summary>
    [Theory]
    [InlineData(NodeSide.Left, 0, 87, 80)]
    [InlineData(NodeSide.Left, 1, 87, 100)]
    [InlineData(NodeSide.Top, -1, 120, 37)]
    [InlineData(NodeSide.Right, 0, 193, 80)]
    [InlineData(NodeSide.Bottom, 2, 180, 123)]
    public async Task Connector_SitsOutsideItsSideSpacedByIndexAndFollowsTheStep(NodeSide side, int index, float x, float y)
    {
        var flowchart = FlowchartTestSteps.NewActiveFlowchart();
        var node = await flowchart.AddStepAsync(100, 50, 80, 60);
        var connector = new NodeConnectorViewModel(node, side, index, flowchart);

        Assert.Equal((x, y), (connector.X, connector.Y));

        // Moving the step by (-100, -50) moves the connector by the same amount.
        node.SetPosition(0, 0);

        Assert.Equal((x - 100, y - 50), (connector.X, connector.Y));
    }

    [Fact]
    public async Task Connectors_HiddenAtOutputLimitOrWithAnOutputOfTheirKindAndHeaderOnesInACollapsedContainer()
    {
        var flowchart = FlowchartTestSteps.NewActiveFlowchart();
        var step = await flowchart.AddStepAsync(0, 0);
        var container = await flowchart.AddContainerAsync(300, 0, 200, 200);
        var target = await flowchart.AddStepAsync(0, 400);
        // A limit of zero outputs hides every connector on this step, even with the mouse near.
        step.OutputConnectionsLimit = 0;
        await Connector(container, NodeSide.Bottom).ConnectAsync(target);
        var header = container.NodeConnectors.OfType<InternalContainerHeaderConnectorViewModel>().Single();

        step.IsMouseNearStep = true;
        container.IsMouseNearStep = true;

        Assert.All(step.NodeConnectors, x => Assert.False(x.IsVisible));
        // Once the container has an outgoing arrow, its side connectors stay hidden while the
        // header connector still shows, until the container collapses.
        Assert.All(container.NodeConnectors.Where(x => x != header), x => Assert.False(x.IsVisible));
        Assert.True(header.IsVisible);

        container.IsExpanded = false;

        Assert.False(header.IsVisible);
    }

    /// <summary>
    /// Step b lies right of, below, left of and diagonal to a. Every path must start at a's right
    /// middle (100, 25) and end on b's border. It must use only horizontal or vertical segments and
    /// pass through no point strictly inside either step.
    /// </summary>
    [Theory]
    [InlineData(300, 0)]
    [InlineData(0, 200)]
    [InlineData(-300, 0)]
    [InlineData(200, -200)]
    [InlineData(-200, 200)]
    public async Task Path_IsOrthogonalFromEdgeToEdgeAndNeverCrossesTheSteps(float endX, float endY)
    {
        var flowchart = FlowchartTestSteps.NewActiveFlowchart();
        var a = await flowchart.AddStepAsync(0, 0);
        var b = await flowchart.AddStepAsync(endX, endY);

        var path = (await Connector(a, NodeSide.Right).ConnectAsync(b)).Path;

        Assert.Equal(new Vector2(100, 25), path[0]);
        Assert.True(IsOnEdge(b.GetBounds(), path[^1]));
        for (var i = 0; i < path.Count - 1; i++)
        {
            Assert.True(path[i].X == path[i + 1].X || path[i].Y == path[i + 1].Y);
            // Samples each segment at about every 5 percent of its length, skipping the endpoints.
            // Because IsInside is strict, running along a border is allowed.
            for (var t = 0.05f; t < 1; t += 0.05f)
            {
                var point = Vector2.Lerp(path[i], path[i + 1], t);
                Assert.False(IsInside(a.GetBounds(), point) || IsInside(b.GetBounds(), point), $"{point} of {string.Join(" ", path)}");
            }
        }
    }

    [Fact]
    public async Task Path_FromContainerHeaderRunsInsideTheContainer()
    {
        var flowchart = FlowchartTestSteps.NewActiveFlowchart();
        var container = await flowchart.AddContainerAsync(0, 0, 200, 300);
        var child = await flowchart.AddStepAsync(50, 150, parent: container);
        var header = container.NodeConnectors.OfType<InternalContainerHeaderConnectorViewModel>().Single();

        var arrow = await header.ConnectAsync(child);

        // In the 200 by 300 container, the header connector sits at (100, 53). Its arrow starts
        // higher, at (100, 40), and runs straight down inside the container to the child's top
        // middle (100, 150).
        Assert.Equal((100, 53), (header.X, header.Y));
        Assert.Equal([new Vector2(100, 40), new Vector2(100, 150)], arrow.Path);
    }

    [Fact]
    public async Task DragArrowEnd_NeverAttachesToTheOtherEndsStepAndADetachIsToldToThePreviousEndStep()
    {
        var flowchart = FlowchartTestSteps.NewActiveFlowchart();
        var a = await flowchart.AddStepAsync(0, 0);
        var b = await flowchart.AddStepAsync(0, 150);
        var arrow = await Connector(a, NodeSide.Bottom).ConnectAsync(b);
        var told = new List<(object?, ConnectionChangedEventArgs)>();
        a.ConnectionChangedByUser += (sender, e) => told.Add((sender, e));
        b.ConnectionChangedByUser += (sender, e) => told.Add((sender, e));

        arrow.EndArrowConnector.IsDragging = true;
        // The point (50, 25) is the centre of a, the arrow's start step, so the end does not
        // attach there even though it is over a step.
        arrow.EndArrowConnector.MoveOnDrag(new Vector2(50, 25));
        Assert.Null(arrow.EndArrowConnector.AttachedNode);
        arrow.EndArrowConnector.IsDragging = false;

        // Releasing the end away from any step tells only the step it was last attached to, b,
        // with Detached; a hears nothing.
        var (sender, args) = Assert.Single(told);
        Assert.Same(b, sender);
        Assert.Equal(ConnectionAction.Detached, args.ConnectionAction);
        Assert.Same(b, args.Node);
    }

    [Fact]
    public async Task Collapse_KeepsArrowsLeavingTheContainerAndThoseOfAStillCollapsedInnerOne()
    {
        var flowchart = FlowchartTestSteps.NewActiveFlowchart();
        var outer = await flowchart.AddContainerAsync(0, 0, 600, 600);
        var inner = await flowchart.AddContainerAsync(50, 50, 300, 400, outer);
        var first = await flowchart.AddStepAsync(100, 100, parent: inner);
        var second = await flowchart.AddStepAsync(100, 300, parent: inner);
        var outside = await flowchart.AddStepAsync(800, 0);
        var innerArrow = await Connector(first, NodeSide.Bottom).ConnectAsync(second);
        var leavingArrow = await Connector(outer, NodeSide.Right).ConnectAsync(outside);

        // Inner is collapsed first, so collapsing and reopening outer leaves inner collapsed.
        // Inner itself shows again, but its children and their arrow stay hidden. The arrow from
        // outer to the outside step remains visible.
        inner.IsExpanded = false;
        outer.IsExpanded = false;
        outer.IsExpanded = true;

        Assert.True(leavingArrow.IsVisible);
        Assert.True(inner.IsVisible);
        Assert.False(first.IsVisible);
        Assert.False(innerArrow.IsVisible);
    }

    [Theory]
    [InlineData(typeof(StraightDirectionCalculator), 790, 550, 27.1f, 15.5f)]
    [InlineData(typeof(CircularDirectionCalculator), 790, 550, 22.815f, 14.625f)]
    public void CanvasShift_StraightShiftsEachAxisByItsDepthAndCircularAwayFromTheCentre(
        Type calculatorType, float mouseX, float mouseY, float expectedX, float expectedY)
    {
        var calculator = (DirectionCalculator)Activator.CreateInstance(calculatorType)!;
        calculator.SetViewportSize(800, 600);
        calculator.SetViewportMousePos(new Vector2(mouseX, mouseY));
        // The first call returns zero even with the mouse near the edge.
        Assert.Equal(Vector2.Zero, calculator.ComputeDirection(TimeSpan.FromMilliseconds(16)));

        // One frame at the centre comes before the mouse returns to the edge. The 97 frames that
        // follow let the shift settle.
        calculator.SetViewportMousePos(new Vector2(400, 300));
        calculator.ComputeDirection(TimeSpan.FromMilliseconds(32));
        calculator.SetViewportMousePos(new Vector2(mouseX, mouseY));
        var shift = Vector2.Zero;
        for (var frame = 3; frame < 100; frame++)
        {
            shift = calculator.ComputeDirection(TimeSpan.FromMilliseconds(16 * frame));
        }

        // Both axes come out negative, opposite the bottom-right mouse position, within 0.1 of the
        // case values.
        Assert.InRange(shift.X, -expectedX - 0.1f, -expectedX + 0.1f);
        Assert.InRange(shift.Y, -expectedY - 0.1f, -expectedY + 0.1f);
    }

    /// <summary>
    /// Uses strict comparisons, so a point on the border is not inside.
    /// </summary>
    private static bool IsInside(RectangleBounds r, Vector2 p) => p.X > r.X && p.X < r.Right && p.Y > r.Y && p.Y < r.Bottom;

    /// <summary>
    /// Uses inclusive comparisons, so a point on any side, corners included, counts as on the edge.
    /// </summary>
    private static bool IsOnEdge(RectangleBounds r, Vector2 p) =>
        ((p.X == r.X || p.X == r.Right) && p.Y >= r.Y && p.Y <= r.Bottom) ||
        ((p.Y == r.Y || p.Y == r.Bottom) && p.X >= r.X && p.X <= r.Right);
}
