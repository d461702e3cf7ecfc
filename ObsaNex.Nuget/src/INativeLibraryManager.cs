using System.Collections.Generic;
using Evvivio.Common;

namespace ObsaNex.Nuget;

/// <summary>
/// Represents a manager of native libraries that resolves a native library name to the registered files.
/// </summary>
public interface INativeLibraryManager
{
    /// <summary>
    /// Adds the native library to the list.
    /// </summary>
    /// <param name="filePath">The native library file path.</param>
    /// <returns><see langword="true" /> if the path to the native library has been added; otherwise, <see langword="false" />.</returns>
    bool AddNativeLibrary(FilePath filePath);

    /// <summary>
    /// Removes the native library from the list.
    /// </summary>
    /// <param name="filePath">The native library file path.</param>
    /// <returns><see langword="true" /> if the path to the native library has been removed; otherwise, <see langword="false" />.</returns>
    bool RemoveNativeLibrary(FilePath filePath);

    /// <summary>
    /// Gets paths to the native library.
    /// </summary>
    /// <param name="nativeName">The native library name.</param>
    /// <returns>Paths to the native library.</returns>
    IEnumerable<string> GetPathsToNativeLibrary(string nativeName);
}
