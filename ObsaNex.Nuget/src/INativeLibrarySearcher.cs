using System.Collections.Generic;

namespace ObsaNex.Nuget;

/// <summary>
/// Represents a searcher of native libraries inside a directory.
/// </summary>
public interface INativeLibrarySearcher
{
    /// <summary>
    /// Finds all native library file paths inside the specified directory.
    /// </summary>
    /// <param name="directoryPath">The root directory path.</param>
    /// <returns>Enumeration of file paths to individual native libraries.</returns>
    IEnumerable<string> FindNativeLibraries(string directoryPath);
}
