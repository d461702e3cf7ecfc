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
    [AvaloniaFact]
    public async Task Start_ShowsTheScriptsSteps_AndAnInstalledActivityPackageMakesItsActivitiesKnown()
    {
        using var project = new StudioProject();
        project.AddPackage("Stub.ActivityPackage", "1.0.0", assembly: Path.Combine(AppContext.BaseDirectory, "ActivityPackage.dll"));
        var script = Path.Combine(project.Directory, "Main.xml");
        File.Copy(SampleFile("Main.xml"), script);

        var window = new MainWindow { ViewModel = new MainWindowViewModel(script) };
        window.Show();
        var steps = window.FindControl<ListBox>("StepsList")!;
        await Until(() => steps.ItemCount == 3 && window.FindControl<Button>("btnDependencies")!.Command is not null, "steps");
        Assert.All(window.ViewModel.Steps, step => Assert.IsType<UnresolvedStep>(step));

        Click(window, "btnDependencies");
        await Until(() => window.OwnedWindows.Count > 0, "dependency manager");
        project.View = Assert.IsType<NugetManagerView>(window.OwnedWindows[0]);
        await project.SelectAsync("Stub.ActivityPackage");
        Click(project.View, "btnInstall");

        await Until(() => window.ViewModel.Steps.Count == 3 && window.ViewModel.Steps.All(step => step is ExecutableStep), "resolved steps");
        Assert.NotNull(ActivityManager.FindActivity("Stub.ActivityPackage.WriteTextFile"));
        window.Close();
    }
}
