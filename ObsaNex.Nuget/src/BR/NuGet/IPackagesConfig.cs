using System.Collections.Generic;
using NuGet.Packaging;

namespace BR.NuGet;

/// <summary>
/// Represents an opened packages configuration file (packages.config).
/// </summary>
public interface IPackagesConfig
{
    /// <summary>
    /// Gets the package references; each change is written to the file.
    /// </summary>
    ICollection<PackageReference> PackageReferences { get; }
}
