extern alias studio;

using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using NuGet.Protocol.Core.Types;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Packaging.Licenses;
using NuGet.Versioning;
using studio::Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using studio::Studio.Views.ProjectScreen.Tools.DependencyManager;

namespace Program.Tests.Studio;

/// <summary>
/// A script's project folder in a temporary folder, with a NuGet.Config whose only source is a
/// local folder of packages made here, and the dependency manager window opened on it.
/// </summary>
public sealed class StudioProject : IDisposable
{
    public StudioProject(string? source = null)
    {
        EnsureStudioResources();
        Root = System.IO.Directory.CreateTempSubdirectory("studio-").FullName;
        Directory = Path.Combine(Root, "project");
        Source = Path.Combine(Root, source ?? "source");
        System.IO.Directory.CreateDirectory(Directory);
        File.WriteAllText(Path.Combine(Directory, "NuGet.Config"), $"""
            <?xml version="1.0" encoding="utf-8"?>
            <configuration>
              <packageSources>
                <clear />
                <add key="local" value="{Source}" />
              </packageSources>
            </configuration>
            """);
    }

    public string Root { get; }

    public string Directory { get; }

    public string Source { get; }

    public string PackagesConfig => Path.Combine(Directory, "packages.config");

    public NugetManagerView View { get; set; } = null!;

    public NugetManagerViewModel ViewModel => View.ViewModel!;

    public static string PackageFolder(StudioProject p, string id, string version) => Path.Combine(p.Directory, "packages", $"{id}.{version}");

    /// <summary>
    /// Writes a package into the source: a content file, or the given assembly under lib/net10.0.
    /// </summary>
    public void AddPackage(string id, string version, bool requireLicense = false, string? dependsOn = null, string? assembly = null)
    {
        var builder = new PackageBuilder
        {
            Id = id,
            Version = NuGetVersion.Parse(version),
            Title = id + " title",
            Description = id + " description",
            ProjectUrl = new Uri($"https://example.org/{id}"),
            RequireLicenseAcceptance = requireLicense,
            LicenseMetadata = new LicenseMetadata(LicenseType.Expression, "MIT", NuGetLicenseExpression.Parse("MIT"), null, LicenseMetadata.CurrentVersion),
        };
        builder.Authors.Add(id + " author");
        builder.Tags.Add("stub");
        if (dependsOn is not null)
            builder.DependencyGroups.Add(new PackageDependencyGroup(NuGetFramework.Parse("net10.0"),
                [new PackageDependency(dependsOn, VersionRange.Parse("1.0.0"))]));
        var file = assembly is null
            ? new PhysicalPackageFile(new MemoryStream("x"u8.ToArray())) { TargetPath = "content/readme.txt" }
            : new PhysicalPackageFile { SourcePath = assembly, TargetPath = "lib/net10.0/" + Path.GetFileName(assembly) };
        builder.Files.Add(file);
        System.IO.Directory.CreateDirectory(Source);
        using var stream = File.Create(Path.Combine(Source, $"{id}.{version}.nupkg"));
        builder.Save(stream);
    }

    /// <summary>
    /// Writes a package of activities into the source: an assembly of the given classes in the
    /// namespace of the package's id, built against the engine and the dependency's version 1.0.0.
    /// </summary>
    public void AddActivityPackage(string id, string version, string classes, string? dependsOn = null)
    {
        string Assembly(string name, string v) => Path.Combine(Root, "bin", $"{name}.{v}", name + ".dll");
        var references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")!).Split(Path.PathSeparator)
            .Concat(dependsOn is null ? [] : [Assembly(dependsOn, "1.0.0")]).Select(path => MetadataReference.CreateFromFile(path));
        var source = $"[assembly: System.Reflection.AssemblyVersion(\"{version}\")] namespace {id}; {classes}";
        System.IO.Directory.CreateDirectory(Path.GetDirectoryName(Assembly(id, version))!);
        var result = CSharpCompilation.Create(id, [CSharpSyntaxTree.ParseText(source)], references,
            new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)).Emit(Assembly(id, version));
        if (!result.Success)
            throw new InvalidOperationException(string.Join(Environment.NewLine, result.Diagnostics));
        AddPackage(id, version, dependsOn: dependsOn, assembly: Assembly(id, version));
    }

    /// <summary>
    /// Writes the script Main.xml with one step of each activity (full type name); gives its path.
    /// </summary>
    public string WriteScript(params string[] activities)
    {
        var path = Path.Combine(Directory, "Main.xml");
        var steps = string.Concat(activities.Select((a, i) => $"""
            <AbstractStep z:Id="s{i}" i:type="ExecutedStep"><Childs /><Parent z:Ref="root" /><PropertyValues /><_activityFullName>{a}</_activityFullName></AbstractStep>
            """));
        File.WriteAllText(path, $"""
            <Script xmlns:i="http://www.w3.org/2001/XMLSchema-instance" xmlns:z="http://schemas.microsoft.com/2003/10/Serialization/" xmlns="http://schemas.datacontract.org/2004/07/VALVINOR.Logic">
              <Logic z:Id="root" i:type="RootStep"><Childs>{steps}</Childs><PropertyValues /></Logic>
            </Script>
            """);
        return path;
    }

    public void WritePackagesConfig(params (string Id, string Version)[] packages)
    {
        using var writer = new PackagesConfigWriter(PackagesConfig, createNew: true);
        foreach (var (id, version) in packages)
            writer.AddPackageEntry(new PackageIdentity(id, NuGetVersion.Parse(version)), NuGetFramework.Parse("net10.0"));
    }

    public string ReadPackagesConfig() => File.Exists(PackagesConfig) ? File.ReadAllText(PackagesConfig) : string.Empty;

    /// <summary>
    /// Opens the dependency manager on the project, as the main window does.
    /// </summary>
    public async Task OpenAsync(int pageSize = 25)
    {
        View = new NugetManagerView { ViewModel = new NugetManagerViewModel(Directory) { PageSize = pageSize } };
        View.Show();
        await Until(() => Get<Button>("btnInstall").Command is not null, "activated");
    }

    /// <summary>
    /// Selects the package in the list, and the version when given, once their details show.
    /// </summary>
    public async Task<NugetManagerModel> SelectAsync(string id, string? version = null)
    {
        var list = Get<ListBox>("NugetList");
        await Until(() => ViewModel.NugetManagerModels.Any(m => m.Identity.Id == id), "package " + id);
        var model = ViewModel.NugetManagerModels.First(m => m.Identity.Id == id);
        list.SelectedItem = model;
        await Until(() => Get<TextBlock>("tbTitle").Text == id + " title" && ViewModel.SelectedVersion is not null, "details of " + id);
        if (version is not null)
        {
            var versions = Get<ComboBox>("cmbVersions");
            versions.SelectedItem = versions.Items.OfType<VersionInfo>().First(v => v.Version.ToNormalizedString() == version);
            await Until(() => Get<TextBlock>("tbVersion").Text == version, "version " + version);
        }
        return model;
    }

    public T Get<T>(string name) where T : Control => View.FindControl<T>(name)!;

    /// <summary>
    /// Runs the UI's jobs until the condition holds; fails after ten seconds.
    /// </summary>
    public static async Task Until(Func<bool> condition, string what = "condition")
    {
        for (var i = 0; i < 1000; i++)
        {
            Dispatcher.UIThread.RunJobs();
            if (condition())
                return;
            await Task.Delay(10);
        }
        throw new TimeoutException(what);
    }

    /// <summary>
    /// The dialog the window has open (a message box or a child window), once there is one.
    /// </summary>
    public async Task<Window> DialogAsync()
    {
        await Until(() => View.OwnedWindows.Count > 0, "dialog");
        return View.OwnedWindows[^1];
    }

    public static void Click(Control window, string buttonName)
    {
        var button = window.GetLogicalDescendants().OfType<Button>().FirstOrDefault(b => b.Name == buttonName) ?? throw new InvalidOperationException(buttonName);
        if (button.Command is { } command)
            command.Execute(button.CommandParameter);
        else
            button.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
    }

    /// <summary>
    /// A file of the sample project beside the studio (Studio/sample).
    /// </summary>
    public static string SampleFile(string name)
    {
        var folder = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(folder.FullName, "Program.sln")))
            folder = folder.Parent!;
        return Path.Combine(folder.FullName, "Studio", "sample", name);
    }

    /// <summary>
    /// The test application is another part's: the studio's App resources (the themes that its
    /// windows name) are added to it once.
    /// </summary>
    private static void EnsureStudioResources()
    {
        var application = Application.Current!;
        if (application.Resources.ContainsKey("PathIconButton"))
            return;
        var studioApp = new studio::Studio.App();
        studioApp.Initialize();
        foreach (var resource in studioApp.Resources)
            application.Resources[resource.Key] = resource.Value;
    }

    public void Dispose()
    {
        View?.Close();
        try { System.IO.Directory.Delete(Root, recursive: true); } catch (IOException) { }
    }
}
