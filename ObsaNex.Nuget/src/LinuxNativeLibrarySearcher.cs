using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace ObsaNex.Nuget;

/// <summary>
/// Represents a library to find native libraries on Linux operating systems.
/// <br/>
/// Serves as a cross-platform regulator, exposing similar interfaces as Microsoft's specific native library inheritors do.
/// </summary>
public sealed partial class LinuxNativeLibrarySearcher : INativeLibrarySearcher
{
    /// <summary>
    /// Covers both plain libraries ("libx.so") and versioned ones ("libx.so.1").
    /// </summary>
    private static readonly ImmutableArray<string> _nativeDllFileMasks = ImmutableCollectionsMarshal.AsImmutableArray(["*.so", "*.so.*"]);
    /// <summary>
    /// Recursion lets runtimes/&lt;rid&gt;/native folders be found at any depth below the root.
    /// </summary>
    private static readonly EnumerationOptions _fileEnumerationOptions = new EnumerationOptions { RecurseSubdirectories = true };
    private readonly IRuntimeIdentifierHelper _runtimeIdentifierHelper;
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Initializes a new instance of the <see cref="LinuxNativeLibrarySearcher"/> class.
    /// </summary>
    /// <param name="runtimeIdentifierHelper">The runtime identifier helper.</param>
    /// <param name="fileSystem">The file system.</param>
    public LinuxNativeLibrarySearcher(IRuntimeIdentifierHelper runtimeIdentifierHelper, IFileSystem fileSystem)
    {
        ArgumentNullException.ThrowIfNull(runtimeIdentifierHelper);
        ArgumentNullException.ThrowIfNull(fileSystem);

        _runtimeIdentifierHelper = runtimeIdentifierHelper;
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Finds all native library file paths inside the specified directory.
    /// </summary>
    /// <param name="directoryPath">The root directory path.</param>
    /// <returns>Enumeration of file paths to individual native libraries.</returns>
    /// <exception cref="ArgumentException">Directory path cannot be null or empty.</exception>
    /// <remarks>Refer to <see href="https://source.dot.net/#System.Private.CoreLib/src/libraries/System.Private.CoreLib/src/System/Runtime/Loader/NativeLibrary.cs,4f79e538401ca727">source</see>.</remarks>
    public IEnumerable<string> FindNativeLibraries(string directoryPath)
    {
        ArgumentException.ThrowIfNullOrEmpty(directoryPath);

        List<(string FilePath, string? RuntimeIdentifier)> runtimeFiles = [];

        foreach (string nativeLibraryFilePath in _nativeDllFileMasks.SelectMany((mask) => _fileSystem.Directory.EnumerateFiles(directoryPath, mask, _fileEnumerationOptions)))
        {
            // Files that are not directly inside a runtimes/<rid>/native folder do not match and
            // are dropped. The pattern needs forward slashes.
            Match runtimeMatch = GetPlatformInformationRegex().Match(nativeLibraryFilePath);

            if (runtimeMatch != null && runtimeMatch.Success)
            {
                // For ".../runtimes/linux-x64/native/libfoo.so" the group is "linux-x64". It keeps
                // the path's original casing.
                runtimeFiles.Add((nativeLibraryFilePath, runtimeMatch.Groups["runtime"].Value));
            }
        }

        return FindCompatibleRuntimeFiles(runtimeFiles);
    }

    /// <summary>
    /// Finds only the compatible runtime native library files.
    /// </summary>
    /// <param name="runtimeFiles">The file paths to individual native libraries.</param>
    /// <returns>Enumeration of compatible runtime file paths to individual native libraries.</returns>
    /// <remarks>Refer to <see href="https://source.dot.net/#System.Private.CoreLib/src/libraries/System.Private.CoreLib/src/System/Runtime/Loader/NativeLibrary.cs,28720a9196fbecfe">source</see>.</remarks>
    private IEnumerable<string> FindCompatibleRuntimeFiles(IEnumerable<(string FilePath, string? RuntimeIdentifier)> runtimeFiles)
    {
        // Group the files by runtime id.
        ILookup<string, (string FilePath, string? RuntimeIdentifier)> runtimeFileGroups = runtimeFiles.ToLookup(file => file.RuntimeIdentifier);

        // Only the single runtime id chosen as nearest is used. Files of other compatible fallback
        // ids are not merged in.
        if (_runtimeIdentifierHelper.GetNearest(runtimeFileGroups.Select((x) => x.Key)) is not { } compatibleRuntime)
        {
            // No compatible runtime found.

            return Array.Empty<string>();
        }

        // Prefer the compatible runtime for the current platform.
        return runtimeFileGroups[compatibleRuntime]
            .Select((file) => file.FilePath);
    }

    /// <summary>
    /// IgnoreCase lets "Runtimes" or "Native" folders match too.
    /// </summary>
    [GeneratedRegex(@"\/runtimes\/(?<runtime>.+?)\/native\/[^\/]*$", RegexOptions.IgnoreCase)]
    private static partial Regex GetPlatformInformationRegex();
}
