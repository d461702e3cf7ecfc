/*
 * Manages a project's packages in the packages.config style: the config file records which package
 * identities are installed, and the packages folder holds each one extracted under the resolver's
 * install path. Installing takes two calls, ExtractAsync and then WriteEntry, and both take the
 * replaced identity so that an upgrade drops the old folder and the old entry. Remove undoes both
 * steps. Installed state is read back from packages.config, and only entries whose folders exist
 * feed GetLibAssemblies, which picks the lib items nearest to the fixed target framework.
 */
using NuGet.Common;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Packaging.Signing;
using NuGet.Protocol.Core.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager;

/// <summary>
/// The packages of a project: its packages.config and its packages folder (packages/Id.Version),
/// both in the project's folder.
/// </summary>
public class ProjectPackages
{
    /// <summary>
    /// Every entry is written and removed with this one framework, and lib groups are matched
    /// against it.
    /// </summary>
    public static readonly NuGetFramework TargetFramework = NuGetFramework.Parse("net10.0");

    public ProjectPackages(string projectDirectory)
    {
        ProjectDirectory = projectDirectory;
    }

    public string ProjectDirectory { get; }

    public string PackagesConfigPath => Path.Combine(ProjectDirectory, "packages.config");

    public string PackagesFolder => Path.Combine(ProjectDirectory, "packages");

    public List<PackageReference> ReadPackagesConfig()
    {
        // A missing packages.config means no packages are installed, not an error.
        if (!File.Exists(PackagesConfigPath))
            return new List<PackageReference>();
        using var stream = File.OpenRead(PackagesConfigPath);
        return new PackagesConfigReader(stream).GetPackages().ToList();
    }

    /// <summary>
    /// Matches the id case-insensitively and returns the first entry, so "newtonsoft.json" finds an
    /// entry stored as "Newtonsoft.Json"; returns null when nothing matches.
    /// </summary>
    public PackageIdentity? FindInstalled(string id)
        => ReadPackagesConfig().Select(p => p.PackageIdentity)
            .FirstOrDefault(p => string.Equals(p.Id, id, StringComparison.OrdinalIgnoreCase));

    public string GetInstallPath(PackageIdentity identity) => new PackagePathResolver(PackagesFolder).GetInstallPath(identity);

    /// <summary>
    /// Only checks that the folder exists, not what it contains.
    /// </summary>
    public bool IsInPackagesFolder(PackageIdentity identity) => Directory.Exists(GetInstallPath(identity));

    /// <summary>
    /// Extracts the .nupkg into the packages folder; an older version's folder is removed first.
    /// </summary>
    public async Task ExtractAsync(PackageIdentity identity, Stream nupkg, PackageIdentity? replaced, CancellationToken token)
    {
        // The old version's folder goes before extraction so both versions never sit side by side;
        // the old config entry is left for WriteEntry.
        if (replaced is not null && IsInPackagesFolder(replaced))
            Directory.Delete(GetInstallPath(replaced), recursive: true);

        // Extraction uses the Defaultv2 save mode and skips XML doc files. Its signing policy
        // comes from empty settings, and logging is discarded.
        var context = new PackageExtractionContext(PackageSaveMode.Defaultv2, XmlDocFileSaveMode.None,
            ClientPolicyContext.GetClientPolicy(NuGet.Configuration.NullSettings.Instance, NullLogger.Instance), NullLogger.Instance);
        await PackageExtractor.ExtractPackageAsync(identity.ToString(), nupkg, new PackagePathResolver(PackagesFolder), context, token);
    }

    /// <summary>
    /// Adds the package to packages.config, or moves its entry to the new version.
    /// </summary>
    public void WriteEntry(PackageIdentity identity, PackageIdentity? replaced)
    {
        // createNew is true only when no packages.config exists yet, so the first install creates
        // the file and later ones open it.
        using var writer = new PackagesConfigWriter(PackagesConfigPath, createNew: !File.Exists(PackagesConfigPath));
        // Dropping the replaced entry first leaves one entry per package after an upgrade.
        if (replaced is not null)
            writer.RemovePackageEntry(replaced, TargetFramework);
        writer.AddPackageEntry(identity, TargetFramework);
    }

    public void Remove(PackageIdentity identity)
    {
        // Without a config file there is no entry to remove, but an existing folder is still
        // deleted.
        if (File.Exists(PackagesConfigPath))
        {
            using var writer = new PackagesConfigWriter(PackagesConfigPath, createNew: false);
            writer.RemovePackageEntry(identity, TargetFramework);
        }
        if (IsInPackagesFolder(identity))
            Directory.Delete(GetInstallPath(identity), recursive: true);
    }

    /// <summary>
    /// The assemblies of the installed packages' lib folders that suit this framework.
    /// </summary>
    public IEnumerable<string> GetLibAssemblies()
    {
        foreach (var package in ReadPackagesConfig().Where(p => IsInPackagesFolder(p.PackageIdentity)))
        {
            var folder = GetInstallPath(package.PackageIdentity);
            using var reader = new PackageFolderReader(folder);
            var groups = reader.GetLibItems().ToList();
            // Picks the lib group whose framework suits TargetFramework best; a package with
            // net6.0 and netstandard2.0 groups yields net6.0. When no group is compatible the
            // result is null and the package is skipped.
            var nearest = new FrameworkReducer().GetNearest(TargetFramework, groups.Select(g => g.TargetFramework));
            if (nearest is null)
                continue;
            // Only .dll items of the chosen group are returned, as full paths under the package
            // folder. Because of yield, packages are read only as the caller enumerates.
            foreach (var item in groups.First(g => g.TargetFramework == nearest).Items
                         .Where(i => i.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)))
                yield return Path.Combine(folder, item);
        }
    }
}
