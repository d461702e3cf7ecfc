using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using Evvivio.Common;

namespace ObsaNex.Nuget;

/// <summary>
/// Represents a manager for native libraries on Linux operating systems.
/// <br/>
/// Serves as a cross-platform regulator, exposing similar interfaces as Microsoft's specific native library inheritors do.
/// </summary>
public sealed class LinuxNativeLibraryManager : INativeLibraryManager
{
    /// <summary>
    /// Ordinal comparison because Linux file names are case-sensitive, so paths differing only in
    /// case are kept as separate entries.
    /// </summary>
    private static readonly StringComparer _pathComparer = StringComparer.Ordinal;
    private readonly IFileSystem _fileSystem;
    private readonly HashSet<string> _nativeLibraryFilePaths;

    /// <summary>
    /// Initializes a new instance of the <see cref="LinuxNativeLibraryManager"/> class.
    /// </summary>
    /// <param name="fileSystem">The file system.</param>
    public LinuxNativeLibraryManager(IFileSystem fileSystem)
    {
        ArgumentNullException.ThrowIfNull(fileSystem);

        _fileSystem = fileSystem;
        _nativeLibraryFilePaths = new HashSet<string>(_pathComparer);
    }

    /// <summary>
    /// Adds the native library to the list.
    /// </summary>
    /// <param name="filePath">The native library file path.</param>
    /// <returns><see langword="true" /> if the path to the native library has been added; otherwise, <see langword="false" />.</returns>
    public bool AddNativeLibrary(FilePath filePath)
    {
        ArgumentNullException.ThrowIfNull(filePath);

        // Returns false when the same path is already tracked; the set never holds duplicates.
        return _nativeLibraryFilePaths.Add(filePath);
    }

    /// <summary>
    /// Removes the native library from the list.
    /// </summary>
    /// <param name="filePath">The native library file path.</param>
    /// <returns><see langword="true" /> if the path to the native library has been removed; otherwise, <see langword="false" />.</returns>
    public bool RemoveNativeLibrary(FilePath filePath)
    {
        ArgumentNullException.ThrowIfNull(filePath);

        return _nativeLibraryFilePaths.Remove(filePath);
    }

    /// <summary>
    /// Gets paths to the native library.
    /// </summary>
    /// <param name="nativeName">The native library name.</param>
    /// <returns>Paths to the native library.</returns>
    /// <remarks>See <a href="https://source.dot.net/#System.Private.CoreLib/src/libraries/System.Private.CoreLib/src/System/Runtime/Loader/AssemblyLoadContext.cs,76">AssemblyLoadContext.cs</a>.</remarks>
    public IEnumerable<string> GetPathsToNativeLibrary(string nativeName)
    {
        ArgumentNullException.ThrowIfNull(nativeName);

        // The iterator is a local function so the null check above runs on call; inside an
        // iterator it would wait until the first enumeration.
        return GetPathsToNativeLibraryInternal();

        IEnumerable<string> GetPathsToNativeLibraryInternal()
        {
            // A registered fully qualified path is returned as-is with no probing. An unregistered
            // full path still falls through to name probing below.
            if (_fileSystem.Path.IsPathFullyQualified(nativeName) && _nativeLibraryFilePaths.TryGetValue(nativeName, out var nativeLibraryFilePath))
            {
                yield return nativeLibraryFilePath;
            }
            else
            {
                // Candidate names drive the outer loop, so results come out in candidate priority
                // order. Only the file-name part of each stored path is compared.
                foreach (string potentialLibraryName in EnumeratePossibleLibraryNames(nativeName))
                {
                    foreach (string filePath in _nativeLibraryFilePaths)
                    {
                        if (_fileSystem.Path.GetFileName(filePath.AsSpan()).Equals(potentialLibraryName, StringComparison.Ordinal))
                        {
                            yield return filePath;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Enumerates potential library names for the given native library.
    /// </summary>
    /// <param name="nativeName">The native library name.</param>
    /// <returns>Enumeration of potential library names.</returns>
    /// <remarks>See <a href="https://source.dot.net/#System.Private.CoreLib/src/libraries/System.Private.CoreLib/src/System/Runtime/Loader/AssemblyLoadContext.cs,76">AssemblyLoadContext.cs</a>.</remarks>
    private IEnumerable<string> EnumeratePossibleLibraryNames(string nativeName)
    {
        // The "lib" prefix is only tried for bare names, since prefixing a name with a directory
        // would yield "libdir/x".
        bool isFileNameOnly = !nativeName.Contains('/');

        // A name that already has a ".so" or versioned ".so." suffix is tried verbatim first.
        // Otherwise the suffix is tried first, e.g. "foo" gives "foo.so", "libfoo.so", "foo",
        // "libfoo".
        if (nativeName.EndsWith(".so") || nativeName.Contains(".so."))
        {
            // No transformations needed.
            yield return nativeName;
            if (isFileNameOnly)
            {
                yield return $"lib{nativeName}";
            }

            yield return $"{nativeName}.so";
            if (isFileNameOnly)
            {
                yield return $"lib{nativeName}.so";
            }
        }
        else
        {
            yield return $"{nativeName}.so";
            if (isFileNameOnly)
            {
                yield return $"lib{nativeName}.so";
            }

            yield return nativeName;
            if (isFileNameOnly)
            {
                yield return $"lib{nativeName}";
            }
        }
    }
}
