using System.IO;
using VALVINOR.Engine;
using VALVINOR.Logic.Savers;

namespace Studio.ViewModels.ProjectScreen;

/// <summary>
/// An open script: its file, the folder it lies in (Catalog), the project that holds it, and the
/// context its expressions are written against.
/// </summary>
public class ScriptDocument
{
    public ScriptDocument(string filePath, string? projectDirectory = null)
    {
        FilePath = Path.GetFullPath(filePath);
        Catalog = Path.GetDirectoryName(FilePath) ?? string.Empty;
        ProjectTree = projectDirectory is null ? null : new ProjectTree(projectDirectory);
    }

    /// <summary>
    /// The script at the path, in the project found up its folder tree, if any.
    /// </summary>
    public static ScriptDocument Open(string filePath)
    {
        var projectPath = new FileSaver(filePath).GetRobotizationProjectPath();
        return new ScriptDocument(filePath, projectPath is null ? null : Path.GetDirectoryName(projectPath));
    }

    public string FilePath { get; }

    /// <summary>
    /// The folder of the script file.
    /// </summary>
    public string Catalog { get; }

    public ProjectTree? ProjectTree { get; }

    public ContextManager ContextManager { get; } = new();
}

/// <summary>
/// The project's folder tree; DirectoryPath is its root.
/// </summary>
public class ProjectTree(string directoryPath)
{
    public string DirectoryPath { get; } = directoryPath;
}

/// <summary>
/// Holds the context of a script's variables for its expression editors.
/// </summary>
public class ContextManager
{
    public Context Context { get; } = new();
}
