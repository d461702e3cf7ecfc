#:project ../VALVINOR/VALVINOR.csproj
#:property PublishAot=false
// VALVINOR, the automation engine: activities and their metadata, steps of a script, saving and
// reading script files (a step whose activity is gone comes back unresolved), loops and the
// licence check (no certificate ships, so it refuses). Activities come from plug-in packages;
// the two below stand for them. The engine finds activities and reads scripts by reflection, so
// the example runs JIT-compiled (PublishAot=false), as the programs that use the engine do.
using Demo;
using VALVINOR.Engine;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;

var greet = new Greet();
Console.WriteLine($"activity: {greet.ScreenName} ({greet.Description}), options: {string.Join(", ", greet.OptionList)}, default option: {greet.DefaultOptionIndex}");
Console.WriteLine($"properties: {string.Join(", ", greet.Properties.Select(p => $"{p.Name}={p.DefaultValue}"))}");

var script = new Script();
script.Logic.RootStepManipulationEvent += (_, e) => Console.WriteLine($"  change: {e.ManipulationType} of {string.Join(", ", e.Steps.Select(s => s.Title))}");
var step = (ExecutableStep)StepFactory.Create(typeof(Greet));
var loop = StepFactory.Create(typeof(Repeat));
script.Logic.Add(StepFactory.Create("Comment"), step, loop);
step.Text = "Say hello";
step.PropertyValues[0].Value = "world";

var path = Path.Combine(Directory.CreateTempSubdirectory("engine-example-").FullName, "main.xml");
new FileSaver(path).Save(script);
var read = new FileSaver(path).ReadScript(out var error);
Console.WriteLine($"read back ({error?.Message ?? "no error"}):");
foreach (var s in read.Logic.AllChilds)
    Console.WriteLine($"  {s.GlobalIndex}: {s.GetType().Name} \"{(s is CommentStep c ? c.Text : s.Title)}\" {string.Join(", ", s.PropertyValues.Select(v => $"{v.PropertyName}={v.Value}"))}");

File.WriteAllText(path, File.ReadAllText(path).Replace(typeof(Repeat).FullName!, "Gone.Activity"));
read = new FileSaver(path).ReadScript(out _);
Console.WriteLine($"with its activity gone, step 2 reads back as: {read.Logic.Childs[2].Title}");

greet.Person = "reader";
greet.Execute(1);
var repeat = new Repeat { Times = 3 };
do
{
    repeat.Execute(null);
} while (repeat.Next().ControlActionType == VALVINOR.Engine.Enums.ControlActionType.Default);

var licence = Validate.ValidateLicense("bm90IGEgbGljZW5jZQ==");
Console.WriteLine($"licence: {licence.Status} ({licence.ValidationMsg})");

namespace Demo
{
    using VALVINOR.BaseActivities;
    using VALVINOR.Core;
    using VALVINOR.Core.Attributes;

    [ScreenName("Greet"), Description("Writes a greeting"), OptionList("Hello", "Goodbye"), DefaultOption(0)]
    public class Greet : Activity
    {
        public string Person { get; set; } = "you";

        public override void Execute(int? optionID) => Console.WriteLine($"{OptionList[optionID ?? 0]}, {Person}!");
    }

    [ScreenName("Repeat")]
    public class Repeat : LoopActivity
    {
        private int _pass;

        public int Times { get; set; } = 2;

        public override void InitializeLoop() => _pass = 1;

        public override void IncrementIterator() => _pass++;

        public override void GetDataForIteration() => Console.WriteLine($"  loop pass {_pass} of {Times}");

        public override bool CanIterate() => _pass < Times;
    }
}
