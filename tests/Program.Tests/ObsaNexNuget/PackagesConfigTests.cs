/*
 * Tests the step that rewrites a packages.config from the project's lock file on a mock file
 * system. Entries of the lock-file target for the current framework replace the file's contents,
 * each tagged with that framework's short folder name. A target for another framework leaves the
 * file as it was, and a missing destination folder is created.
 */
using System.IO.Abstractions.TestingHelpers;
using BR.Dependencies;
using BR.NuGet;
using NuGet.Packaging;
using ObsaNex.Nuget;
using Xunit;

namespace Program.Tests.ObsaNexNuget;

public class PackagesConfigTests
{
    private const string LockFilePath = "/project/obj/project.assets.json";
    /// <summary>
    /// The current framework's short name, so the generated lock file holds a target matching the
    /// current framework.
    /// </summary>
    private static readonly string Framework = new NuGetFrameworkProvider().CurrentFramework.GetShortFolderName();

    /// <summary>
    /// A lock file with one target: a plain package, three project entries, and a package whose id
    /// shares the prefix of two of the projects. In a $$ raw string, interpolation needs double
    /// braces, so the single JSON braces stay literal.
    /// </summary>
    private static string LockFile(string framework) => $$"""
        {
          "version": 3,
          "targets": {
            "{{framework}}": {
              "Foo/1.2.3": { "type": "package" },
              "Evvivio.Core/2.0.0": { "type": "project" },
              "evvivio.data/1.0.0": { "type": "project" },
              "Other.Project/1.0.0": { "type": "project" },
              "evvivio.msbuildtasks/3.0.0": { "type": "package" }
            }
          },
          "libraries": {},
          "projectFileDependencyGroups": {}
        }
        """;

    private static void CopyTo(MockFileSystem fileSystem, string packagesConfigPath) =>
        new LocalDependencyPackagesConfigLocal(fileSystem, new PackagesConfigFactory(fileSystem),
            new LocalDependencyConfig(fileSystem, LockFilePath), new NuGetFrameworkProvider()).CopyTo(packagesConfigPath);

    private static string[] Packages(MockFileSystem fileSystem, string path)
    {
        using var stream = fileSystem.File.OpenRead(path);
        return new PackagesConfigReader(stream).GetPackages()
            .Select(p => $"{p.PackageIdentity.Id} {p.PackageIdentity.Version} {p.TargetFramework.GetShortFolderName()}").ToArray();
    }

    [Fact]
    public void CopyTo_ListsPackagesAndEvvivioProjectsOfTheCurrentFramework()
    {
        var fileSystem = new MockFileSystem();
        fileSystem.AddFile(LockFilePath, new MockFileData(LockFile(Framework)));
        fileSystem.AddFile("/project/packages.config", new MockFileData("""<packages><package id="Old" version="1.0.0" /></packages>"""));

        CopyTo(fileSystem, "/project/packages.config");

        // The plain package and the two prefixed projects (the prefix in either case) are listed.
        // The other project, the prefixed package and the old entry are not.
        Assert.Equal(
            [$"Evvivio.Core 2.0.0 {Framework}", $"evvivio.data 1.0.0 {Framework}", $"Foo 1.2.3 {Framework}"],
            Packages(fileSystem, "/project/packages.config"));
    }

    [Fact]
    public void CopyTo_WithNoTargetForTheFramework_LeavesTheFile()
    {
        const string content = """<packages><package id="Old" version="1.0.0" /></packages>""";
        var fileSystem = new MockFileSystem();
        fileSystem.AddFile(LockFilePath, new MockFileData(LockFile("net48")));
        fileSystem.AddFile("/project/packages.config", new MockFileData(content));

        CopyTo(fileSystem, "/project/packages.config");

        // With only a net48 target, the existing text stays unchanged.
        Assert.Equal(content, fileSystem.File.ReadAllText("/project/packages.config"));
    }

    [Fact]
    public void CopyTo_IntoAMissingFolder_CreatesTheFile()
    {
        var fileSystem = new MockFileSystem();
        fileSystem.AddFile(LockFilePath, new MockFileData(LockFile(Framework)));

        CopyTo(fileSystem, "/out/config/packages.config");

        Assert.Equal(3, Packages(fileSystem, "/out/config/packages.config").Length);
    }
}
