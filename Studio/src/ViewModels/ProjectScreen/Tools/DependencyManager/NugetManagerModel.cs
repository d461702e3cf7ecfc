using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager;

/// <summary>
/// A row of the package list. IsHead marks a package of the project.
/// </summary>
public class NugetManagerModel
{
    public NugetManagerModel(IPackageSearchMetadata metadata, bool isHead)
    {
        Metadata = metadata;
        IsHead = isHead;
    }

    public IPackageSearchMetadata Metadata { get; }

    public PackageIdentity Identity => Metadata.Identity;

    public bool IsHead { get; }

    public Uri? Icon => Metadata.IconUrl;

    public string Title => string.IsNullOrWhiteSpace(Metadata.Title) ? Metadata.Identity.Id : Metadata.Title;

    public string SmallDescription => Metadata.Summary is { Length: > 0 } summary ? summary : Metadata.Description;
}

/// <summary>
/// A node of the dependencies tree: a framework's group (FrameworkName and its Dependencies) or one
/// dependency (Id and VersionRange).
/// </summary>
public class PackageDependencyModel
{
    public PackageDependencyModel(PackageDependencyGroup group)
    {
        FrameworkName = group.TargetFramework.GetShortFolderName();
        Dependencies = group.Packages.Select(p => new PackageDependencyModel(p)).ToList();
    }

    public PackageDependencyModel(PackageDependency dependency)
    {
        Id = dependency.Id;
        VersionRange = dependency.VersionRange;
    }

    public string? FrameworkName { get; }

    public string? Id { get; }

    public VersionRange? VersionRange { get; }

    public IReadOnlyList<PackageDependencyModel> Dependencies { get; } = Array.Empty<PackageDependencyModel>();
}

/// <summary>
/// A package whose licence must be accepted before it is installed.
/// </summary>
public class NugetLicenseConfirmModel
{
    public NugetLicenseConfirmModel(IPackageSearchMetadata metadata)
    {
        Id = metadata.Identity.Id;
        Authors = metadata.Authors;
        License = metadata.LicenseMetadata?.License ?? string.Empty;
        LicenseUrl = metadata.LicenseUrl;
    }

    public string Id { get; }

    public string Authors { get; }

    public string License { get; }

    public Uri? LicenseUrl { get; }
}
