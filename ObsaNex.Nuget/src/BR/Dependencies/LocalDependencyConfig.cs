using System;
using System.IO;
using System.IO.Abstractions;
using Evvivio.Common;
using NuGet.ProjectModel;

namespace BR.Dependencies;

/// <summary>
/// Represents the local configuration of dependencies, kept in a NuGet lock file (project.assets.json).
/// </summary>
public sealed class LocalDependencyConfig : ILocalDependencyConfig
{
    private readonly IFileSystem _fileSystem;
    private readonly FilePath _lockFilePath;

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalDependencyConfig"/> class.
    /// </summary>
    /// <param name="fileSystem">The file system.</param>
    /// <param name="lockFilePath">Path to the lock file.</param>
    public LocalDependencyConfig(IFileSystem fileSystem, FilePath lockFilePath)
    {
        ArgumentNullException.ThrowIfNull(fileSystem);
        ArgumentNullException.ThrowIfNull(lockFilePath);

        _fileSystem = fileSystem;
        _lockFilePath = lockFilePath;
    }

    /// <inheritdoc/>
    public LockFile ReadLockFile()
    {
        using Stream stream = _fileSystem.File.OpenRead(_lockFilePath);

        return new LockFileFormat().Read(stream, _lockFilePath);
    }
}
