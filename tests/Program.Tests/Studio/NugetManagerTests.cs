/*
 * Exercises the studio's dependency manager window through StudioProject. Each test writes
 * packages into a local folder source inside a temporary project and opens the NugetManagerView.
 * It then drives named controls and dialogs and waits with Until for the list, the details,
 * packages.config or the packages folder to change. WithPackages builds the usual source: two
 * versions of one package, where the newer depends on a second package that requires licence
 * acceptance, plus optional extra packages for paging. The extern alias reaches the studio's
 * types, and the static using brings in Until, Click and PackageFolder.
 */
extern alias studio;

using Xunit;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using NuGet.Protocol.Core.Types;
using studio::Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using studio::Studio.Views.ProjectScreen.Tools.DependencyManager;
using static Program.Tests.Studio.StudioProject;

namespace Program.Tests.Studio;

/// <summary>
/// The dependency manager's jobs, each through its window as the main window opens it.
/// </summary>
public class NugetManagerTests
{
    /// <summary>
    /// Stub.Alpha 1.1.0 depends on Stub.Beta, which requires licence acceptance, so installing that
    /// version brings up the licence dialog; extras get two-digit numbers from Stub.Extra00.
    /// </summary>
    private static StudioProject WithPackages(int count = 0)
    {
        var project = new StudioProject();
        project.AddPackage("Stub.Alpha", "1.0.0");
        project.AddPackage("Stub.Alpha", "1.1.0", dependsOn: "Stub.Beta");
        project.AddPackage("Stub.Beta", "1.0.0", requireLicense: true);
        for (var i = 0; i < count; i++)
            project.AddPackage($"Stub.Extra{i:00}", "1.0.0");
        return project;
    }

    [AvaloniaFact]
    public async Task Open_ListsMatchingPackagesAndScrollingToTheEndLoadsTheNextPage()
    {
        // Thirty extras plus the two other ids are more than one page of 20, so the first load
        // shows 20 entries and scrolling to the end must fetch more.
        using var project = WithPackages(count: 30);
        await project.OpenAsync(pageSize: 20);
        var list = project.Get<ListBox>("NugetList");
        await Until(() => list.ItemCount == 20, "first page");

        // Searching Alpha leaves one entry for both of its versions, titled as AddPackage wrote
        // it.
        project.Get<TextBox>("SearchTextBox").Text = "Alpha";
        await Until(() => list.ItemCount == 1, "search");
        Assert.Equal("Stub.Alpha title", project.ViewModel.NugetManagerModels.Single().Title);

        project.Get<TextBox>("SearchTextBox").Text = "Stub";
        await Until(() => list.ItemCount == 20, "first page again");
        var scroll = list.GetVisualDescendants().OfType<ScrollViewer>().First();
        // The offset is set only once the content is taller than the viewport; the extent minus
        // the viewport height is the end of the list.
        await Until(() => scroll.Extent.Height > scroll.Viewport.Height, "layout");
        scroll.Offset = new Vector(0, scroll.Extent.Height - scroll.Viewport.Height);
        await Until(() => list.ItemCount > 20, "next page");
        // A folder source doesn't keep one order between searches: a page leaves out what is listed.
        Assert.Equal(list.ItemCount, project.ViewModel.NugetManagerModels.DistinctBy(m => m.Identity.Id).Count());
    }

    [AvaloniaFact]
    public async Task Details_ShowTheSelectedPackage()
    {
        using var project = WithPackages();
        await project.OpenAsync();
        // Without a version the newer 1.1.0 is selected and shown, and the versions combo box
        // lists the newest first.
        await project.SelectAsync("Stub.Alpha");

        Assert.Equal("Stub.Alpha description", project.Get<TextBlock>("tbDescription").Text);
        Assert.Equal("1.1.0", project.Get<TextBlock>("tbVersion").Text);
        Assert.Equal(["1.1.0", "1.0.0"], project.Get<ComboBox>("cmbVersions").Items.OfType<VersionInfo>().Select(v => v.Version.ToNormalizedString()));
        Assert.Equal("Stub.Alpha author", project.Get<TextBlock>("tbAuthors").Text);
        Assert.Equal("MIT", project.Get<TextBlock>("tbLicense").Text);
        var link = project.Get<studio::Studio.Controls.HyperLink>("linkProject");
        await Until(() => link.IsAttachedToVisualTree() && link.Bounds.Width > 0, "project link shown");
        Assert.Equal(("https://example.org/Stub.Alpha", "https://example.org/Stub.Alpha"), (link.Text, link.Url));
        Assert.Equal("stub", project.Get<TextBlock>("tbTags").Text);
        // The single dependency group is the net10.0 group that AddPackage wrote for Stub.Alpha
        // 1.1.0.
        var group = project.Get<TreeView>("DependenciesTree").Items.OfType<PackageDependencyModel>().Single();
        Assert.Equal("net10.0", group.FrameworkName);
        Assert.Equal("Stub.Beta", group.Dependencies.Single().Id);
        // Nothing is installed yet, so the installed grid stays hidden.
        Assert.False(project.Get<Grid>("grInstalled").IsVisible);
    }

    [AvaloniaFact]
    public async Task Install_PutsTheChosenVersionIntoPackagesConfigAndFolder_ThenUpdateReplacesIt()
    {
        using var project = WithPackages();
        await project.OpenAsync();
        // Version 1.0.0 has no dependency, so it installs without a dialog.
        await project.SelectAsync("Stub.Alpha", "1.0.0");
        Click(project.View, "btnInstall");
        await Until(() => Directory.Exists(PackageFolder(project, "Stub.Alpha", "1.0.0")), "installed");
        Assert.Contains("id=\"Stub.Alpha\" version=\"1.0.0\"", project.ReadPackagesConfig());
        await Until(() => project.Get<TextBlock>("tbInstalledVersion").Text == "1.0.0", "installed version");

        // With 1.0.0 installed, selecting 1.1.0 shows the update button in place of install; after
        // the dialog is accepted, 1.1.0 and Stub.Beta have folders and 1.0.0 has none.
        await project.SelectAsync("Stub.Alpha", "1.1.0");
        Assert.True(project.Get<Button>("btnUpdate").IsVisible);
        Assert.False(project.Get<Button>("btnInstall").IsVisible);
        Click(project.View, "btnUpdate");
        Click(await project.DialogAsync(), "btnAccept");
        await Until(() => project.ReadPackagesConfig().Contains("version=\"1.1.0\""), "updated");
        Assert.True(Directory.Exists(PackageFolder(project, "Stub.Alpha", "1.1.0")));
        Assert.False(Directory.Exists(PackageFolder(project, "Stub.Alpha", "1.0.0")));
        Assert.True(Directory.Exists(PackageFolder(project, "Stub.Beta", "1.0.0")));
    }

    [AvaloniaTheory]
    [InlineData("btnAccept", true)]
    [InlineData("btnDecline", false)]
    public async Task Install_OfAPackageWhoseDependencyAsksForItsLicence_GoesOnOnlyWhenAccepted(string answer, bool installed)
    {
        // The dialog must be the licence view listing only Stub.Beta; declining must leave both
        // packages out of the folder and packages.config, and accepting must put both in.
        using var project = WithPackages();
        await project.OpenAsync();
        await project.SelectAsync("Stub.Alpha", "1.1.0");
        Click(project.View, "btnInstall");
        var dialog = Assert.IsType<NugetLicenseConfirmView>(await project.DialogAsync());
        Assert.Equal("Stub.Beta", dialog.ViewModel!.LicenseConfirmModels.Single().Id);
        Click(dialog, answer);
        // The folders are checked only after loading ends and no owned window is left open.
        await Until(() => !project.ViewModel.IsLoading && project.View.OwnedWindows.Count == 0, "closed");
        await Until(() => Directory.Exists(PackageFolder(project, "Stub.Beta", "1.0.0")) == installed, "install " + installed);
        Assert.Equal(installed, Directory.Exists(PackageFolder(project, "Stub.Alpha", "1.1.0")));
        Assert.Equal((installed, installed), (project.ReadPackagesConfig().Contains("Stub.Alpha"), project.ReadPackagesConfig().Contains("Stub.Beta")));
    }

    [AvaloniaTheory]
    [InlineData("Yes", true)]
    [InlineData("No", false)]
    public async Task Install_OfTheInstalledVersion_AsksFirst(string answer, bool reinstalled)
    {
        // Installing the version already installed must ask first; a marker file in the installed
        // folder shows whether the folder was rewritten, so it is gone after Yes and kept after
        // No.
        using var project = WithPackages();
        await project.OpenAsync();
        await project.SelectAsync("Stub.Alpha", "1.0.0");
        Click(project.View, "btnInstall");
        var marker = Path.Combine(PackageFolder(project, "Stub.Alpha", "1.0.0"), "marker");
        await Until(() => Directory.Exists(Path.GetDirectoryName(marker)), "installed");
        // The second click waits until the view model reports the package installed and the
        // install button shows, so that it meets the installed version.
        await Until(() => !project.ViewModel.IsLoading && project.ViewModel.IsSelectedPackageInstalled
            && project.Get<Button>("btnInstall").IsVisible, "installed version shown");
        File.WriteAllText(marker, "");

        Click(project.View, "btnInstall");
        Click(await project.DialogAsync(), answer);
        await Until(() => !File.Exists(marker) == reinstalled && !project.ViewModel.IsLoading, "answer " + answer);
        // After No the wait ends at once because the marker still exists, so this short delay
        // gives the install time to act before the marker is checked.
        await Task.Delay(100);
        Assert.Equal(!reinstalled, File.Exists(marker));
    }

    [AvaloniaFact]
    public async Task Installed_ListsTheProjectsPackages_AndRemoveTakesOneOut()
    {
        using var project = WithPackages();
        // packages.config lists Stub.Alpha 1.0.0 before the window opens, and restore fills the
        // packages folder from it.
        project.WritePackagesConfig(("Stub.Alpha", "1.0.0"));
        await project.OpenAsync();
        Click(project.View, "nugetRestoreButton");
        await Until(() => Directory.Exists(PackageFolder(project, "Stub.Alpha", "1.0.0")), "restored");

        var mode = project.Get<ComboBox>("cmbSelect");
        // Choosing the install item of cmbSelect lists only the project's packages; the single
        // entry is marked IsHead.
        mode.SelectedItem = project.Get<ComboBoxItem>("cmbSelectInstall");
        var list = project.Get<ListBox>("NugetList");
        await Until(() => list.ItemCount == 1, "installed mode");
        Assert.True(project.ViewModel.NugetManagerModels.Single().IsHead);
        await project.SelectAsync("Stub.Alpha");
        Assert.Equal("1.0.0", project.Get<TextBlock>("tbInstalledVersion").Text);
        Assert.True(project.Get<Grid>("grInstalled").IsVisible);

        // Remove takes the entry out of packages.config and its folder out of packages, and the
        // list empties.
        Click(project.View, "btnRemovePackage");
        await Until(() => list.ItemCount == 0, "removed");
        Assert.DoesNotContain("Stub.Alpha", project.ReadPackagesConfig());
        Assert.False(Directory.Exists(PackageFolder(project, "Stub.Alpha", "1.0.0")));
    }

    [AvaloniaFact]
    public async Task Restore_BringsBackThePackagesOfPackagesConfig_AndNamesTheMissingOnes()
    {
        using var project = WithPackages();
        // Stub.Missing has no package in the source, so restore must name it as id.version in a
        // message box while the other two are still restored.
        project.WritePackagesConfig(("Stub.Alpha", "1.1.0"), ("Stub.Beta", "1.0.0"), ("Stub.Missing", "2.0.0"));
        await project.OpenAsync();
        Click(project.View, "nugetRestoreButton");

        var box = await project.DialogAsync();
        Assert.Contains("Stub.Missing.2.0.0", string.Join(" ", box.GetLogicalDescendants().OfType<TextBlock>().Select(t => t.Text)));
        Assert.True(Directory.Exists(PackageFolder(project, "Stub.Alpha", "1.1.0")));
        Assert.True(Directory.Exists(PackageFolder(project, "Stub.Beta", "1.0.0")));
        Click(box, "Ok");
    }

    [AvaloniaFact]
    public async Task Sources_TheEditorAddsChangesAndRemovesASource_AndTheListFollows()
    {
        using var project = WithPackages();
        await project.OpenAsync();
        var sources = project.Get<ComboBox>("nugetSourceComboBox");
        Click(project.View, "nugetSourceEditorButton");
        var editor = Assert.IsType<NugetSourceManagerView>(await project.DialogAsync());
        var vm = editor.ViewModel!;

        // Adds a source named second, renames local through update, then removes second; after the
        // editor closes, the combo box holds one source and NuGet.Config keeps only the renamed
        // key.
        vm.Name = "second";
        vm.Source = Path.Combine(project.Root, "second");
        Click(editor, "btnAdd");
        vm.SelectedSource = vm.Sources.Single(s => s.Name == "local");
        vm.Name = "renamed";
        Click(editor, "btnUpdate");
        vm.SelectedSource = vm.Sources.Single(s => s.Name == "second");
        Click(editor, "btnRemove");
        editor.Close();

        await Until(() => sources.Items.Count == 1 && ((NuGet.Configuration.PackageSource)sources.Items[0]!).Name == "renamed", "sources");
        var config = File.ReadAllText(Path.Combine(project.Directory, "NuGet.Config"));
        Assert.Contains("key=\"renamed\"", config);
        Assert.DoesNotContain("second", config);
    }

    [AvaloniaFact]
    public async Task Error_ASourceThatCantBeReadShowsTheError_AndRetrySearchSearchesAgain()
    {
        // The source folder does not exist, so the first search fails with a message box and shows
        // the retry button; AddPackage creates the folder, and retry then lists one package and
        // hides the button.
        using var project = new StudioProject(source: "no-such-source");
        await project.OpenAsync();
        var box = await project.DialogAsync();
        Assert.True(project.Get<Button>("btnRetrySearch").IsVisible);
        Click(box, "Ok");

        project.AddPackage("Stub.Alpha", "1.0.0");
        Click(project.View, "btnRetrySearch");
        await Until(() => project.Get<ListBox>("NugetList").ItemCount == 1, "retried");
        Assert.False(project.Get<Button>("btnRetrySearch").IsVisible);
    }
}
