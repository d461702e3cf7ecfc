using Evvivio.Common;

namespace BR.NuGet;

/// <summary>
/// Represents a factory of packages configuration files (packages.config).
/// </summary>
public interface IPackagesConfigFactory
{
    /// <summary>
    /// Opens the packages configuration file; a missing file is opened empty.
    /// </summary>
    /// <param name="filePath">Path to the packages configuration file.</param>
    /// <returns>The packages configuration.</returns>
    IPackagesConfig Open(FilePath filePath);
}
