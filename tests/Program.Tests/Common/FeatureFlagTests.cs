/*
 * Checks feature flag loading: a manager reads a list of JSON files in order and answers IsEnabled
 * per flag, and a single JSON value decides by itself or by the launched assembly's target
 * framework. It also checks the process-wide manager, which rereads appsettings.json beside the
 * program. Tests that rewrite that shared file go through RpaFeatureManagerCollection.Use and join
 * its xUnit collection, and the undo that Use returns restores the flags when disposed. The code
 * and expression conversions checked last depend on one of those flags.
 */
using System.Reflection;
using System.Text.Json;
using Evvivio.Common.FeatureFlags;
using Evvivio.Common.Helpers;
using Xunit;

namespace Program.Tests.Common;

/// <summary>
/// Tests that write appsettings.json beside the test assembly and reload RpaFeatureManager share this collection,
/// so that they don't run at the same time.
/// </summary>
[CollectionDefinition(Name)]
public class RpaFeatureManagerCollection
{
    /// <summary>
    /// Shared by CollectionDefinition and each Collection attribute; xUnit runs the tests of one
    /// collection one after another.
    /// </summary>
    public const string Name = "RpaFeatureManager";

    /// <summary>Writes appsettings.json beside the program, reloads the process's flags, and undoes both on dispose.</summary>
    public static IDisposable Use(string json)
    {
        var path = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
        File.WriteAllText(path, json);
        // The explicit cast throws if Default is another type; it gives access to LoadFlags, so
        // the flags follow the file just written.
        var manager = (FeatureManager<Features>)RpaFeatureManager.Default;
        manager.LoadFlags();
        // The file is deleted before reloading, so the default manager ends up as it was without
        // the file, which the check after the using block relies on.
        return new Undo(() => { File.Delete(path); manager.LoadFlags(); });
    }

    private sealed class Undo(Action action) : IDisposable
    {
        public void Dispose() => action();
    }
}

[Collection(RpaFeatureManagerCollection.Name)]
public class FeatureFlagTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own temporary folder, removed
    /// with its content in Dispose.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    private string Write(string name, string json)
    {
        var path = Path.Combine(_dir, name);
        File.WriteAllText(path, json);
        return path;
    }

    [Fact]
    public void LaterFilesOverrideEarlierOnes_UnknownKeysAreIgnored_MissingMembersAreOff()
    {
        // This file ends with a trailing comma and holds an unknown key, and the test still
        // expects it to load.
        var first = Write("a.json", """{"TurnOffBrowserMonitoring": true, "EnableCSharpExpressiaonAsCode": true, "Unknown": true,}""");
        var second = Write("b.json", """{"EnableCSharpExpressiaonAsCode": false, "DisableScreenshotOnSnippingTool": true}""");
        // Files apply in list order and the missing one is skipped: EnableCSharpExpressiaonAsCode
        // is true in a.json and then false in b.json, so it ends false.
        var manager = new FeatureManager<Features>([first, Path.Combine(_dir, "missing.json"), second], launchedAssembly: typeof(FeatureFlagTests).Assembly);

        manager.LoadFlags();

        Assert.True(manager.IsEnabled(Features.TurnOffBrowserMonitoring));
        Assert.False(manager.IsEnabled(Features.EnableCSharpExpressiaonAsCode));
        Assert.True(manager.IsEnabled(Features.DisableScreenshotOnSnippingTool));
        // A flag that no file names stays off.
        Assert.False(manager.IsEnabled(Features.DisableHidingOfTheWindowOnSnippingTool));
    }

    [Fact]
    public void NoFileOrOnlyAnEmptyOneLeavesEveryFlagOff()
    {
        var manager = new FeatureManager<Features>([Path.Combine(_dir, "missing.json")], launchedAssembly: typeof(FeatureFlagTests).Assembly);
        manager.LoadFlags();
        Assert.All(FeatureManager<Features>.AllowedFlags, f => Assert.False(manager.IsEnabled(f)));

        // An empty file loads without error and turns nothing on.
        var empty = new FeatureManager<Features>([Write("empty.json", "")], launchedAssembly: typeof(FeatureFlagTests).Assembly);
        empty.LoadFlags();
        Assert.All(FeatureManager<Features>.AllowedFlags, f => Assert.False(empty.IsEnabled(f)));
    }

    /// <summary>
    /// A boolean decides directly; a string names a framework in short or full form and must match
    /// the launched assembly's; an array is on when any entry matches. The expected values assume
    /// that the test assembly targets net10.0.
    /// </summary>
    [Theory]
    [InlineData("true", true)]
    [InlineData("false", false)]
    [InlineData("\"net10.0\"", true)]
    [InlineData("\".NETCoreApp,Version=v10.0\"", true)]
    [InlineData("\"net48\"", false)]
    [InlineData("[\"net48\", \"net10.0\"]", true)]
    public void AValueTurnsAFlagOnByItselfOrByTheLaunchedAssemblysFramework(string value, bool expected)
    {
        var element = JsonSerializer.Deserialize<JsonElement>(value);
        Assert.Equal(expected, element.IsFeatureEnabled(typeof(FeatureFlagTests).Assembly));
    }

    [Fact]
    public void RpaFeatureManagerAnswersFromAppSettingsBesideTheProgram()
    {
        using (RpaFeatureManagerCollection.Use("""{"DisableScreenshotOnSnippingTool": true}"""))
        {
            Assert.True(RpaFeatureManager.IsEnabled(Features.DisableScreenshotOnSnippingTool));
            Assert.False(RpaFeatureManager.IsEnabled(Features.TurnOffBrowserMonitoring));
        }
        // Once the using block has disposed, the file is gone and the flag is off again.
        Assert.False(RpaFeatureManager.IsEnabled(Features.DisableScreenshotOnSnippingTool));
    }

    [Fact]
    public void CodeEditorHelperTurnsCodeIntoAnExpressionAndBack()
    {
        // Code becomes a verbatim literal with each quote doubled: say "hi" turns into @"say
        // ""hi""".
        Assert.Equal("@\"say \"\"hi\"\"\"", CodeEditorHelper.TranslateCodeToExpression("say \"hi\""));
        Assert.Equal("@\"\"", CodeEditorHelper.TranslateCodeToExpression(""));
        Assert.Equal("say \"hi\"", CodeEditorHelper.TranslateExpressionToCode("@\"say \"\"hi\"\"\""));
        // From a regular literal, \\ and \" are unescaped, but \n stays as a backslash followed by
        // n.
        Assert.Equal("a\\b \"c\"\\n", CodeEditorHelper.TranslateExpressionToCode("\"a\\\\b \\\"c\\\"\\n\""));
        Assert.Equal("", CodeEditorHelper.TranslateExpressionToCode("  "));
        // Null gives the empty verbatim literal, the same as empty code.
        Assert.Equal("@\"\"", CodeEditorHelper.TranslateStringToExpression(null));

        using (RpaFeatureManagerCollection.Use("""{"EnableCSharpExpressiaonAsCode": true}"""))
        {
            // With EnableCSharpExpressiaonAsCode on, blank code gives an empty string instead of
            // @"", while other code is still wrapped.
            Assert.Equal("", CodeEditorHelper.TranslateCodeToExpression(" "));
            Assert.Equal("@\"x\"", CodeEditorHelper.TranslateCodeToExpression("x"));
        }
    }
}
