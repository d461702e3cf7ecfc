using NuGet.ProjectModel;

namespace BR.Dependencies;

/// <summary>
/// Represents the local configuration of dependencies.
/// </summary>
public interface ILocalDependencyConfig
{
    /// <summary>
    /// Reads the NuGet lock file (project.assets.json) of the dependencies.
    /// </summary>
    /// <returns>The lock file.</returns>
    LockFile ReadLockFile();
}
