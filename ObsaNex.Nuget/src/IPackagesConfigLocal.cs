using Evvivio.Common;

namespace ObsaNex.Nuget;

/// <summary>
/// Represents a provider of local packages configuration file.
/// </summary>
public interface IPackagesConfigLocal
{
    /// <summary>
    /// Copies package dependencies to the packages configuration file.
    /// </summary>
    /// <param name="filePath">Path to the packages configuration file.</param>
    void CopyTo(FilePath filePath);
}
