/*
 * Wraps a directory path string with implicit conversions both ways; converting a null wrapper to
 * string gives an empty string.
 */
namespace Evvivio.Common;

public class DirectoryPath
{
    public static char[] Splitters { get; } = ['\\', '/'];
    public string Path { get; set; }

    public static implicit operator string(DirectoryPath directoryPath) => directoryPath?.Path ?? string.Empty;

    public static implicit operator DirectoryPath(string stringPath) => new() { Path = stringPath };
}
