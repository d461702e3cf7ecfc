/*
 * Scenario tests for the flowchart view model. Each test builds an activated flowchart through the
 * shared helpers and adds steps at fixed positions, 100 by 50 unless stated. It then acts as a
 * user would: connecting, moving, dragging an arrow end, hovering, collapsing, selecting and
 * pushing the mouse toward the viewport edge. The assertions read back arrow paths, attachment,
 * notifications and visibility.
 */
using System.Numerics;
using UI.Flowchart.Enums;
using UI.Flowchart.Models;
using UI.Flowchart.Services.CanvasShiftDirection;
using UI.Flowchart.ViewModels.StepNodes;
using Xunit;
using static Program.Tests.Flowchart.FlowchartTestSteps;

namespace Program.Tests.Flowchart;

public class FlowchartJobsTests
{
    [Fact]
    public async Task Connect_PathRunsOrthogonallyAroundStepsAndFollowsAMovedStep()
    {
        var flowchart = FlowchartTestSteps.NewActiveFlowchart();
        var a = await flowchart.AddStepAsync(0, 0);
        var b = await flowchart.AddStepAsync(0, 150);

        // Step a spans 0..100 by 0..50 and b sits 100 below it. The bottom connector's arrow
        // therefore runs straight from a's bottom middle (50, 50) to b's top middle (50, 150).
        var arrow = await Connector(a, NodeSide.Bottom).ConnectAsync(b);

        Assert.Equal([new Vector2(50, 50), new Vector2(50, 150)], arrow.Path);

        // Moving b beside a reroutes the same arrow. It goes down 10 to y 60, across to x 190 (10
        // short of b's left edge at 200), up to b's middle height 25, then into b at (200, 25),
        // where the end connector now sits.
        b.SetPosition(200, 0);

        Assert.Equal(
            [new Vector2(50, 50), new Vector2(50, 60), new Vector2(190, 60), new Vector2(190, 25), new Vector2(200, 25)],
            arrow.Path);
        Assert.Equal(new Vector2(200, 25), new Vector2(arrow.EndArrowConnector.X, arrow.EndArrowConnector.Y));
    }

    [Fact]
    public async Task DragArrowEnd_AttachesToTopmostStepDetachesOffStepsAndTellsTheNodeWhenDragEnds()
    {
        var flowchart = FlowchartTestSteps.NewActiveFlowchart();
        var a = await flowchart.AddStepAsync(0, 0);
        var b = await flowchart.AddStepAsync(0, 150);
        var c = await flowchart.AddStepAsync(300, 0);
        var overC = await flowchart.AddStepAsync(320, 10);
        var arrow = await Connector(a, NodeSide.Bottom).ConnectAsync(b);
        var told = new List<(NodeViewModel, ConnectionChangedEventArgs)>();
        foreach (var node in new[] { a, b, c, overC })
        {
            node.ConnectionChangedByUser += (sender, e) => told.Add(((NodeViewModel)sender!, e));
        }

        var end = arrow.EndArrowConnector;
        end.IsDragging = true;
        // The point (600, 400) lies outside every step, so the end stays unattached and the path's
        // last point follows the mouse.
        end.MoveOnDrag(new Vector2(600, 400));
        Assert.Null(end.AttachedNode);
        Assert.Equal(new Vector2(600, 400), arrow.Path[^1]);

        // The point (340, 30) lies inside both c (300..400, 0..50) and overC (320..420, 10..60);
        // the step added later wins.
        end.MoveOnDrag(new Vector2(340, 30));
        Assert.Same(overC, end.AttachedNode);
        end.IsDragging = false;

        // Exactly one notification arrives, once dragging stops, and it names the final step.
        // Leaving b during the drag produced none in this scenario.
        var (toldNode, args) = Assert.Single(told);
        Assert.Same(overC, toldNode);
        Assert.Equal(ConnectionAction.Attached, args.ConnectionAction);
        Assert.Same(end, args.ArrowConnector);
        Assert.Equal(arrow.Path[^1], new Vector2(end.X, end.Y));
    }

    [Fact]
    public async Task Connectors_ShowOnTwoTopmostStepsNearMouse()
    {
        var flowchart = FlowchartTestSteps.NewActiveFlowchart();
        var low = await flowchart.AddStepAsync(0, 0);
        var middle = await flowchart.AddStepAsync(10, 10);
        var top = await flowchart.AddStepAsync(20, 20);
        var far = await flowchart.AddStepAsync(500, 500);

        foreach (var node in new[] { low, middle, top })
        {
            node.IsMouseNearStep = true;
        }

        // All three overlapping steps report the mouse near, yet only the two added last show
        // connectors. The far step, never hovered, shows none.
        Assert.All(top.NodeConnectors.Concat(middle.NodeConnectors), x => Assert.True(x.IsVisible));
        Assert.All(low.NodeConnectors.Concat(far.NodeConnectors), x => Assert.False(x.IsVisible));
    }

    [Fact]
    public async Task Collapse_HidesArrowsBetweenStepsInsideAndExpandShowsThem()
    {
        var flowchart = FlowchartTestSteps.NewActiveFlowchart();
        var container = await flowchart.AddContainerAsync(0, 0, 400, 400);
        var first = await flowchart.AddStepAsync(50, 60, parent: container);
        var second = await flowchart.AddStepAsync(50, 200, parent: container);
        var arrow = await Connector(first, NodeSide.Bottom).ConnectAsync(second);

        // Collapsing hides the child steps and the arrow between them, including its end
        // connector; expanding restores all three.
        container.IsExpanded = false;

        Assert.False(arrow.IsVisible);
        Assert.False(arrow.EndArrowConnector.IsVisible);
        Assert.False(first.IsVisible);

        container.IsExpanded = true;

        Assert.True(arrow.IsVisible);
        Assert.True(arrow.EndArrowConnector.IsVisible);
        Assert.True(first.IsVisible);
    }

    [Fact]
    public async Task Select_SingleSelectLeavesOneItemAndMultiSelectToggles()
    {
        var flowchart = FlowchartTestSteps.NewActiveFlowchart();
        var a = await flowchart.AddStepAsync(0, 0);
        var b = await flowchart.AddStepAsync(200, 0);

        // Execute(false) selects one item and clears the others. Execute(true) toggles the item
        // and keeps the others, so a second true call deselects a again.
        a.SelectCommand.Execute(false).Subscribe();
        b.SelectCommand.Execute(false).Subscribe();
        Assert.Equal([b], flowchart.Items.Where(x => x.IsSelected));

        a.SelectCommand.Execute(true).Subscribe();
        Assert.True(a.IsSelected && b.IsSelected);

        a.SelectCommand.Execute(true).Subscribe();
        Assert.Equal([b], flowchart.Items.Where(x => x.IsSelected));
    }

    [Theory]
    [InlineData(typeof(StraightDirectionCalculator))]
    [InlineData(typeof(CircularDirectionCalculator))]
    public async Task CanvasShift_NearEdgeGrowsTowardTheEdgeAndEasesOff(Type calculatorType)
    {
        var flowchart = FlowchartTestSteps.NewActiveFlowchart((DirectionCalculator)Activator.CreateInstance(calculatorType)!);
        var node = await flowchart.AddStepAsync(300, 300);
        flowchart.SetViewportSize(800, 600);
        var time = TimeSpan.Zero;
        // Each call advances the clock by 16 ms. Sixty calls therefore give about a second of
        // frames at the given x, with y fixed at the viewport's middle height of 300.
        Vector2 Frame(float x)
        {
            time += TimeSpan.FromMilliseconds(16);
            return flowchart.ShiftCanvasOnDrag(new Vector2(x, 300), time);
        }

        // x 400 is the middle of the 800-wide viewport, so there is no shift.
        Assert.Equal(Vector2.Zero, Frame(400));
        var nearEdge = Enumerable.Range(0, 60).Select(_ => Frame(750)).ToList()[^1];
        var atEdge = Enumerable.Range(0, 60).Select(_ => Frame(800)).ToList()[^1];
        // Back at the middle, the shift eases off over several frames rather than stopping at
        // once. Every value lies between the edge shift and zero, and the last is nearer zero than
        // the first.
        var easing = Enumerable.Range(0, 5).Select(_ => Frame(400)).ToList();

        Assert.InRange(nearEdge.X, -15.6f, -15.4f);
        Assert.InRange(atEdge.X, -30.1f, -29.9f);
        Assert.All(easing, x => Assert.InRange(x.X, atEdge.X, -0.001f));
        Assert.True(easing[^1].X > easing[0].X);
        Assert.Equal(0, atEdge.Y);
        // The shift moves steps too. The node that started at x 300 must end left of 300 - 60 * 15
        // = -600.
        Assert.True(node.X < 300 - 60 * 15);
    }
}
