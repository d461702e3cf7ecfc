/*
 * Headless UI tests that start the studio's main window on a script, open its dependency manager
 * and install or update packages from a StudioProject, then check that the script's steps change
 * from UnresolvedStep to ExecutableStep. StartAsync stores the opened manager view on
 * project.View, and the later SelectAsync and Click calls act on that view. Waits go through Until
 * with a label and a condition. Each test closes its window at the end.
 */
extern alias studio;

using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using studio::Studio.ViewModels;
using studio::Studio.Views;
using studio::Studio.Views.ProjectScreen.Tools.DependencyManager;
using VALVINOR.Logic;
using Xunit;
using static Program.Tests.Studio.StudioProject;

namespace Program.Tests.Studio;

public class StudioStartTests
{
    /// <summary>
    /// A minimal activity with an empty Execute. Both package versions below include it, so a Greet
    /// step resolves with either version installed.
    /// </summary>
    private const string Greet = "public class Greet : VALVINOR.Core.Activity { public override void Execute(int? optionID) { } }";

    /// <summary>
    /// Only version 1.1.0 contains this class, so a Farewell step resolves only after the update.
    /// </summary>
    private const string Farewell = "public class Farewell : VALVINOR.Core.Activity { public override void Execute(int? optionID) { } }";

    /// <summary>
    /// Starts the studio on the script and opens its dependency manager, as a user does.
    /// </summary>
    private static async Task<MainWindow> StartAsync(StudioProject project, string script, int steps)
    {
        var window = new MainWindow { ViewModel = new MainWindowViewModel(script) };
        window.Show();
        // The wait also requires the dependencies button to have its command, so the click below
        // finds it bound.
        await Until(() => window.ViewModel.Steps.Count == steps && window.FindControl<Button>("btnDependencies")!.Command is not null, "steps");

        Click(window, "btnDependencies");
        await Until(() => window.OwnedWindows.Count > 0, "dependency manager");
        // The manager is expected as the first window the main window owns.
        project.View = Assert.IsType<NugetManagerView>(window.OwnedWindows[0]);
        return window;
    }

    [AvaloniaFact]
    public async Task Start_ShowsTheScriptsSteps_AndAnInstalledActivityPackageMakesItsActivitiesKnown()
    {
        using var project = new StudioProject();
        project.AddPackage("Stub.ActivityPackage", "1.0.0", assembly: Path.Combine(AppContext.BaseDirectory, "ActivityPackage.dll"));
        var script = Path.Combine(project.Directory, "Main.xml");
        File.Copy(SampleFile("Main.xml"), script);

        var window = await StartAsync(project, script, steps: 3);
        // Before anything is installed, none of the sample script's three steps resolve.
        Assert.All(window.ViewModel!.Steps, step => Assert.IsType<UnresolvedStep>(step));
        await project.SelectAsync("Stub.ActivityPackage");
        Click(project.View, "btnInstall");

        // The count check matters because All is true on an empty list: a reload that briefly
        // empties Steps must not pass this wait.
        await Until(() => window.ViewModel.Steps.Count == 3 && window.ViewModel.Steps.All(step => step is ExecutableStep), "resolved steps");
        Assert.NotNull(ActivityManager.FindActivity("Stub.ActivityPackage.WriteTextFile"));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Install_OfAPackageWithADependency_BringsItsLowestVersion_AndTheDependentsActivitiesResolve()
    {
        using var project = new StudioProject();
        project.AddActivityPackage("Deps.Greetings", "1.0.0", Greet);
        project.AddActivityPackage("Deps.Greetings", "1.1.0", Greet + Farewell);
        // No version is given for the dependency. Wave derives from Greet, so it resolves only if
        // Deps.Greetings is installed too.
        project.AddActivityPackage("Deps.WithDep", "0.3.0", "[VALVINOR.Core.Attributes.ScreenName(\"Wave\")] public class Wave : Deps.Greetings.Greet { }", dependsOn: "Deps.Greetings");

        var window = await StartAsync(project, project.WriteScript("Deps.WithDep.Wave"), steps: 1);
        await project.SelectAsync("Deps.WithDep");
        Click(project.View, "btnInstall");

        await Until(() => window.ViewModel!.Steps.Single() is ExecutableStep, "resolved step");
        // Of the two available versions, the dependency is expected at its lowest, 1.0.0.
        Assert.Contains("id=\"Deps.Greetings\" version=\"1.0.0\"", project.ReadPackagesConfig());
        Assert.Contains("id=\"Deps.WithDep\" version=\"0.3.0\"", project.ReadPackagesConfig());
        Assert.True(Directory.Exists(PackageFolder(project, "Deps.Greetings", "1.0.0")));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Update_MakesTheNewVersionsActivitiesKnownAtOnce()
    {
        using var project = new StudioProject();
        project.AddActivityPackage("Deps.Greetings", "1.0.0", Greet);
        project.AddActivityPackage("Deps.Greetings", "1.1.0", Greet + Farewell);

        var window = await StartAsync(project, project.WriteScript("Deps.Greetings.Greet", "Deps.Greetings.Farewell"), steps: 2);
        await project.SelectAsync("Deps.Greetings", "1.0.0");
        Click(project.View, "btnInstall");
        // With 1.0.0 installed, Greet (step 0) resolves, but Farewell (step 1) does not, because
        // that version lacks it.
        await Until(() => project.Get<TextBlock>("tbInstalledVersion").Text == "1.0.0" && window.ViewModel!.Steps[0] is ExecutableStep, "1.0.0 installed");
        Assert.IsType<UnresolvedStep>(window.ViewModel!.Steps[1]);

        await project.SelectAsync("Deps.Greetings", "1.1.0");
        Click(project.View, "btnUpdate");
        // The update must resolve Farewell without restarting the studio.
        await Until(() => window.ViewModel.Steps.All(step => step is ExecutableStep), "Farewell resolved");
        window.Close();
    }
}
