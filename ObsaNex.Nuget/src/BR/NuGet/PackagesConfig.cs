using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Abstractions;
using NuGet.Packaging;

namespace BR.NuGet;

/// <summary>
/// Represents a packages configuration file (packages.config), read and written with NuGet.Packaging.
/// </summary>
public sealed class PackagesConfig : IPackagesConfig
{
    private readonly IFileSystem _fileSystem;
    private readonly string _filePath;

    /// <summary>
    /// Initializes a new instance of the <see cref="PackagesConfig"/> class and reads the file if it exists.
    /// </summary>
    /// <param name="fileSystem">The file system.</param>
    /// <param name="filePath">Path to the packages configuration file.</param>
    public PackagesConfig(IFileSystem fileSystem, string filePath)
    {
        ArgumentNullException.ThrowIfNull(fileSystem);
        ArgumentException.ThrowIfNullOrEmpty(filePath);

        _fileSystem = fileSystem;
        _filePath = filePath;

        List<PackageReference> packageReferences = [];

        if (_fileSystem.File.Exists(_filePath))
        {
            using Stream stream = _fileSystem.File.OpenRead(_filePath);

            packageReferences.AddRange(new PackagesConfigReader(stream).GetPackages(allowDuplicatePackageIds: true));
        }

        PackageReferences = new PackageReferenceCollection(packageReferences, Write);
    }

    /// <inheritdoc/>
    public ICollection<PackageReference> PackageReferences { get; }

    /// <summary>
    /// Writes all package references to the file, creating its directory when missing.
    /// </summary>
    private void Write()
    {
        if (_fileSystem.Path.GetDirectoryName(_filePath) is { Length: > 0 } directoryPath)
        {
            _fileSystem.Directory.CreateDirectory(directoryPath);
        }

        using Stream stream = _fileSystem.File.Create(_filePath);
        using PackagesConfigWriter writer = new(stream, createNew: true);

        foreach (PackageReference packageReference in PackageReferences)
        {
            writer.AddPackageEntry(packageReference);
        }
    }

    /// <summary>
    /// A collection that writes the file after each change.
    /// </summary>
    private sealed class PackageReferenceCollection(IList<PackageReference> items, Action changed) : Collection<PackageReference>(items)
    {
        protected override void InsertItem(int index, PackageReference item)
        {
            base.InsertItem(index, item);
            changed();
        }

        protected override void SetItem(int index, PackageReference item)
        {
            base.SetItem(index, item);
            changed();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            changed();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            changed();
        }
    }
}
