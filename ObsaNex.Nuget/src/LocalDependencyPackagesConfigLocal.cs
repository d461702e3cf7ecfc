using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using BR.Dependencies;
using BR.NuGet;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.ProjectModel;
using Evvivio.Common;

namespace ObsaNex.Nuget;

/// <summary>
/// Represents a provider of local packages configuration file.
/// </summary>
public sealed class LocalDependencyPackagesConfigLocal : IPackagesConfigLocal
{
    /// <summary>
    /// Banned package names.
    /// <br/>
    /// Composition builder adds a project to the <see cref="PackageReference"/> collection, so this fixed value has been added here.
    /// </summary>
    private static readonly HashSet<string> _bannedPackages = new(["Evvivio.MSBuildTasks"], StringComparer.OrdinalIgnoreCase);

    private readonly IFileSystem _fileSystem;
    private readonly IPackagesConfigFactory _packagesConfigFactory;
    private readonly ILocalDependencyConfig _localDependencyConfig;
    private readonly INuGetFrameworkProvider _frameworkProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalDependencyPackagesConfigLocal"/> class.
    /// </summary>
    /// <param name="fileSystem">The file system.</param>
    /// <param name="packagesConfigFactory">The packages configuration factory.</param>
    /// <param name="localDependencyConfig">The local dependency configuration.</param>
    /// <param name="frameworkProvider">The project framework.</param>
    public LocalDependencyPackagesConfigLocal(IFileSystem fileSystem, IPackagesConfigFactory packagesConfigFactory, ILocalDependencyConfig localDependencyConfig, INuGetFrameworkProvider frameworkProvider)
    {
        ArgumentNullException.ThrowIfNull(fileSystem);
        ArgumentNullException.ThrowIfNull(packagesConfigFactory);
        ArgumentNullException.ThrowIfNull(localDependencyConfig);
        ArgumentNullException.ThrowIfNull(frameworkProvider);

        _fileSystem = fileSystem;
        _packagesConfigFactory = packagesConfigFactory;
        _localDependencyConfig = localDependencyConfig;
        _frameworkProvider = frameworkProvider;
    }

    /// <summary>
    /// Copies package dependencies from the lock file to the packages configuration file.
    /// </summary>
    /// <param name="filePath">Path to the packages configuration file.</param>
    /// <exception cref="ArgumentException">File path cannot be null or empty.</exception>
    public void CopyTo(FilePath filePath)
    {
        ArgumentException.ThrowIfNullOrEmpty(filePath);

        // With no lock file target for the current framework, the existing configuration file is
        // left untouched.
        if (!TryGetValidLibrariesAsPackages(out List<PackageReference> packages))
        {
            return;
        }

        try
        {
            // Deleting first makes the packages added below replace any earlier entries instead of
            // adding to them. A missing file does not throw, and a missing directory is ignored
            // below.
            _fileSystem.File.Delete(filePath);
        }
        catch (System.IO.DirectoryNotFoundException)
        {
            // Ignore
        }

        _packagesConfigFactory.Open(filePath).PackageReferences.AddRange(packages);
    }

    /// <summary>
    /// Reads the lock file and gets all libraries as package references.
    /// </summary>
    /// <param name="packages">All packages.</param>
    /// <returns><see langword="true"/> if a lock file target for the current framework was found; otherwise <see langword="false"/>.</returns>
    private bool TryGetValidLibrariesAsPackages(out List<PackageReference> packages)
    {
        if (GetTargetForCurrentFramework() is not { } target)
        {
            packages = [];

            return false;
        }

        // Capacity is an upper bound; filtered libraries leave it partly unused.
        packages = new(target.Libraries.Count);

        foreach (LockFileTargetLibrary library in target.Libraries)
        {
            if (IsPackageDependency(library))
            {
                PackageIdentity identity = new(library.Name, library.Version);

                // Every reference is tagged with the lock file target's framework, not a
                // per-library one.
                PackageReference reference = new(identity, target.TargetFramework);

                packages.Add(reference);
            }
        }

        return true;
    }

    /// <summary>
    /// Determines whether the library is a package dependency that is not banned.
    /// </summary>
    /// <param name="library">The lock file target library.</param>
    /// <returns><see langword="true"/> if it is a package; otherwise <see langword="false"/>.</returns>
    private static bool IsPackageDependency(LockFileTargetLibrary library)
    {
        // Empty names are skipped. Banned names match regardless of case.
        if (string.IsNullOrEmpty(library.Name) || _bannedPackages.Contains(library.Name))
        {
            return false;
        }

        if (library.Type == "package")
        {
            return true;
        }

        // Project references are kept only when named with the "Evvivio." prefix, in any case. Any
        // other library type is dropped.
        if (library.Type == "project" && library.Name.StartsWith("Evvivio.", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gets the target framework from the lock file.
    /// </summary>
    /// <returns>The lock file target framework.</returns>
    private LockFileTarget GetTargetForCurrentFramework()
    {
        // A null runtime identifier selects the framework-only target rather than a
        // runtime-specific one.
        return _localDependencyConfig.ReadLockFile().GetTarget(_frameworkProvider.CurrentFramework, null);
    }
}
