using System.IO;

namespace Evvivio.Common.Files;


/// <summary>
/// Provides reading text from files.
/// </summary>
public interface ITextReader
{
    /// <summary>
	/// Reads test from the specified file.
	/// </summary>
	/// <param name="filename">The file to read from.</param>
    /// <param name="encoding">Encoding</param>
	/// <returns>Text of the file with specified encoding.</returns>
	string ReadAllText(string filename, System.Text.Encoding encoding);
}


/// <summary>
/// A missing file gives an empty string instead of throwing, which FeatureManager skips during
/// merging.
/// </summary>
public sealed class FileTextReader : ITextReader
{
    public string ReadAllText(string filename, System.Text.Encoding encoding)
    {
        // The file can still disappear between this check and the read, which then throws.
        if (File.Exists(filename))
            return File.ReadAllText(filename, encoding);
        return string.Empty;
    }
}
