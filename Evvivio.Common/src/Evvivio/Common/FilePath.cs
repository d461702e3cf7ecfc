/*
 * Holds a validated file path string and gives it value equality that follows the platform's case
 * rules. The constructor rejects invalid characters. Equality and hashing share one comparison, so
 * equal paths hash alike. Implicit conversions let it stand in for a string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Evvivio.Common;

public sealed class FilePath : IEquatable<FilePath>
{
    #region Constructors

    public FilePath(string filepath)
    {
        // invalid characters in file or directory name throw ArgumentException.
        if (Path.GetFileName(filepath).AsSpan().IndexOfAny(Path.GetInvalidFileNameChars()) > -1)
            throw new ArgumentException($"Filename {filepath} is not valid");
        // The directory part is checked only against the invalid path characters, a smaller set
        // than the file name set.
        if (Path.GetDirectoryName(filepath).AsSpan().IndexOfAny(Path.GetInvalidPathChars()) > -1)
            throw new ArgumentException($"Directory {filepath} name is not valid");
        _initialFilepath = filepath;
    }

    #endregion

    #region Fields

    private readonly string _initialFilepath;

    #endregion

    #region Methods

    #region Interface Methods

    #region IEquatable

    public bool Equals([NotNullWhen(true)] FilePath other)
    {
        if (other is null)
            return false;

        // Paths compare as text without normalization: on Windows C:\Data\A.txt equals
        // c:\data\a.txt, but a/b never equals a\b on any platform.
        return OperatingSystem.IsWindows()
            ? _initialFilepath.Equals(other._initialFilepath, StringComparison.CurrentCultureIgnoreCase)
            : _initialFilepath.Equals(other._initialFilepath, StringComparison.CurrentCulture);
    }

    #endregion

    #region Object Overrides

    public override bool Equals([NotNullWhen(true)] object obj)
    {
        if (ReferenceEquals(this, obj))
            return true;
        return obj is FilePath other && Equals(other);
    }

    public override int GetHashCode()
    {
        return OperatingSystem.IsWindows()
            ? _initialFilepath.GetHashCode(StringComparison.CurrentCultureIgnoreCase)
            : _initialFilepath.GetHashCode(StringComparison.CurrentCulture);
    }

    public override string ToString()
    {
        return _initialFilepath;
    }

    #endregion

    #region Comparison Operator Overrides

    /// <summary>
    /// The static object.Equals handles nulls first: two nulls are equal and one null is not;
    /// otherwise the instance Equals decides.
    /// </summary>
    public static bool operator ==(FilePath left, FilePath right)
    {
        return Equals(left, right);
    }

    public static bool operator !=(FilePath left, FilePath right)
    {
        return !Equals(left, right);
    }

    #endregion

    #endregion

    #region Custom Methods

    #region Properties

    public string InitialFilePath => _initialFilepath;

    #endregion

    #region Operator Implementations

    public static implicit operator string(FilePath filePath) => filePath?.InitialFilePath ?? string.Empty;

    /// <summary>
    /// Validates like the constructor, so a string with invalid characters throws ArgumentException
    /// here.
    /// </summary>
    public static implicit operator FilePath(string stringPath) => new(stringPath);

    #endregion

    #endregion

    #endregion
}
