using System;
using System.IO.Abstractions;
using Evvivio.Common;

namespace BR.NuGet;

/// <summary>
/// Represents a factory of packages configuration files (packages.config) on a file system.
/// </summary>
public sealed class PackagesConfigFactory : IPackagesConfigFactory
{
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Initializes a new instance of the <see cref="PackagesConfigFactory"/> class.
    /// </summary>
    /// <param name="fileSystem">The file system.</param>
    public PackagesConfigFactory(IFileSystem fileSystem)
    {
        ArgumentNullException.ThrowIfNull(fileSystem);

        _fileSystem = fileSystem;
    }

    /// <inheritdoc/>
    public IPackagesConfig Open(FilePath filePath)
    {
        ArgumentException.ThrowIfNullOrEmpty(filePath);

        return new PackagesConfig(_fileSystem, filePath);
    }
}
