#:project ../UI.Flowchart/UI.Flowchart.csproj
// UI.Flowchart: two steps on a flowchart, an arrow from one to the other, and its path before and
// after a step moves.
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.StepNodes;
using VALVINOR.Logic;

var flowchart = new FlowchartViewModel();
flowchart.Activator.Activate();

var first = new NodeViewModel(new CommentStep(), flowchart);
first.SetSize(100, 50);
first.SetPosition(0, 0);
await flowchart.AddNodeAsync(first);

var second = new NodeViewModel(new CommentStep(), flowchart);
second.SetSize(100, 50);
second.SetPosition(0, 150);
await flowchart.AddNodeAsync(second);

var arrow = await first.NodeConnectors.First(x => x.Side == NodeSide.Bottom).ConnectAsync(second);
Console.WriteLine($"path: {string.Join(" -> ", arrow.Path)}");

second.SetPosition(200, 0);
Console.WriteLine($"second step moved to (200, 0), path: {string.Join(" -> ", arrow.Path)}");
