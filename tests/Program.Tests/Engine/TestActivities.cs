/*
 * Test activities covering the kinds of metadata the engine reads: SampleActivity sets every
 * attribute, PlainActivity none, ContainerActivity child and exception settings, JumpActivity
 * derives from GoToBase, and CountingLoop logs each loop call, in order, into Calls.
 */
using VALVINOR.BaseActivities;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Base;
using Path = VALVINOR.Core.Attributes.Path;

namespace Program.Tests.Engine;

// Activities come from plug-in packages; these few stand for them in the tests.

[ScreenName("Sample"), Description("Does a sample"), Path("Tests/Samples"), PathIndex(1, 2), Tags("a", "b")]
[OptionList("First", "Second"), DefaultOption(1), OptionsDescriptions("first one", "second one")]
[PageAddress("help-sample"), Representation("Sample!"), Deprecated, Image(new byte[] { 1, 2, 3 })]
public class SampleActivity : Activity
{
    public string Text { get; set; } = "hello";

    public int Count { get; set; } = 3;

    [IsOut]
    public string Result { get; set; }

    [FilePathChooser("*.txt", "*.csv")]
    public string FilePath { get; set; }

    // Get-only, unlike the settable properties above.
    public string ReadOnly => "not a property";

    // Result is Text followed by the option number: with the defaults, Execute(1) gives "hello1"
    // and Execute(null) gives "hello".
    public override void Execute(int? optionID) => Result = Text + optionID;
}

/// <summary>No attributes: every default applies.</summary>
public class PlainActivity : Activity
{
    public override void Execute(int? optionID) { }
}

/// <summary>A container whose attribute asks for exception handling, and which brings a child step.</summary>
[CanHasChilds(true, typeof(SampleActivity)), Childs(typeof(SampleActivity)), DisallowExceptionHandling(false)]
[OptionList("Only"), DefaultOption(5)]
public class ContainerActivity : Activity
{
    public override void Execute(int? optionID) { }
}

public class JumpActivity : GoToBase
{
    public override void Execute(int? optionID) { }
}

/// <summary>Iterates over Items, recording each call.</summary>
public class CountingLoop : LoopActivity
{
    private int _index;

    public List<string> Calls { get; } = new();

    public int Items { get; set; } = 2;

    public override void InitializeLoop() { _index = 0; Calls.Add("init"); }

    public override void IncrementIterator() { _index++; Calls.Add("inc"); }

    public override void GetDataForIteration() => Calls.Add("data" + _index);

    /// <summary>
    /// With Items 2, InitializeLoop sets _index to 0 and CanIterate is true; after one
    /// IncrementIterator _index is 1 and CanIterate turns false.
    /// </summary>
    public override bool CanIterate() => _index < Items - 1;

    /// <summary>
    /// Reset only logs; _index keeps its value until InitializeLoop sets it back to 0.
    /// </summary>
    public override void Reset() => Calls.Add("reset");
}
