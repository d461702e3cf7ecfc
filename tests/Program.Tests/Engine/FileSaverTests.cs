/*
 * Checks saving and reading scripts and projects as files. SaveScript writes a script with one
 * parameter and three steps into a temporary folder for each test. The tests then read it back, or
 * first edit its saved XML text so that one step's activity is unknown or one value is invalid,
 * and check how reading reports each case. The later tests cover finding a project file up the
 * folder tree, reading only the parameters or activity names, and the temporary file kept next to
 * a script.
 */
using System.Runtime.Serialization;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using Xunit;

namespace Program.Tests.Engine;

public class FileSaverTests : IDisposable
{
    /// <summary>
    /// Each test gets its own folder, since xUnit makes a new instance per test, and Dispose
    /// removes it.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("valvinor-").FullName;

    public void Dispose() => Directory.Delete(_dir, recursive: true);

    private string SaveScript(string relativePath)
    {
        var script = new Script();
        script.Parameters.Add(new Parameter { Name = "input", DefaultValueExpression = "1" });
        // Steps are made from an activity type or, for the comment, from a name.
        var sample = (ExecutableStep)StepFactory.Create(typeof(SampleActivity));
        sample.Text = "first";
        // Index 1 is Count, the second declared property of SampleActivity.
        sample.PropertyValues[1].Value = 7;
        // ContainerActivity brings its own SampleActivity child, which the later tests count.
        script.Logic.Add(sample, StepFactory.Create(typeof(ContainerActivity)), StepFactory.Create("Comment"));

        var path = System.IO.Path.Combine(_dir, relativePath);
        new FileSaver(path).Save(script);
        return path;
    }

    [Fact]
    public void A_saved_script_reads_back()
    {
        var path = SaveScript("script.xml");

        var script = new FileSaver(path).ReadScript(out var exception);

        Assert.Null(exception);
        Assert.Equal(path, script.Path);
        Assert.NotNull(script.PlatformVersion);
        Assert.Equal("input", Assert.Single(script.Parameters).Name);
        var steps = script.Logic.Childs;
        Assert.Equal(new[] { typeof(ExecutableStep), typeof(ExecutableStep), typeof(CommentStep) }, steps.Select(s => s.GetType()));
        var sample = (ExecutableStep)steps[0];
        Assert.Equal("first", sample.Text);
        // Text and the property values are stored separately: Text reads back "first" while the
        // first property keeps its default "hello", and the unset ones stay null.
        Assert.Equal(new object[] { "hello", 7, null, null }, sample.PropertyValues.Select(v => v.Value));
        // Each loaded value points at the very Property object of its step, and each step's Parent
        // is restored.
        Assert.Same(sample.Properties[1], sample.PropertyValues[1].Property);
        Assert.Same(script.Logic, sample.Parent);
        Assert.Same(steps[1], steps[1].Childs.Single().Parent);
        Assert.Equal(3, steps[2].GlobalIndex);
    }

    [Fact]
    public void A_step_whose_activity_is_missing_reads_back_unresolved_while_the_others_load()
    {
        var path = SaveScript("script.xml");
        // Renames the container's activity in the saved XML to a type that cannot be found.
        File.WriteAllText(path, File.ReadAllText(path).Replace(typeof(ContainerActivity).FullName, "Missing.Activity"));

        Assert.True(new FileSaver(path).TryRead(out var script, out var exception));

        Assert.Null(exception);
        var steps = script.Logic.Childs;
        Assert.IsType<ExecutableStep>(steps[0]);
        var unresolved = Assert.IsType<UnresolvedStep>(steps[1]);
        // The unknown step loads as UnresolvedStep; it keeps its child, the steps around it still
        // load, and the tree is marked as holding an unresolved step.
        Assert.Equal("Unresolved activity (Missing.Activity)", unresolved.Title);
        var child = Assert.IsType<ExecutableStep>(Assert.Single(unresolved.Childs));
        Assert.Same(unresolved, child.Parent);
        Assert.True(script.Logic.IsSelfOrAnyNestedChildUnresolved);
        Assert.IsType<CommentStep>(steps[2]);
    }

    [Fact]
    public void Unreadable_scripts_give_their_errors()
    {
        var missing = System.IO.Path.Combine(_dir, "missing.xml");
        var broken = SaveScript("broken.xml");
        // One unreadable boolean makes the whole script fail with a SerializationException.
        File.WriteAllText(broken, File.ReadAllText(broken).Replace("<IsRequired>false</IsRequired>", "<IsRequired>maybe</IsRequired>"));

        // A missing file gives null and hands a FileNotFoundException out through the out
        // parameter instead of throwing.
        Assert.Null(new FileSaver(missing).ReadScript(out var notFound));
        Assert.False(new FileSaver(broken).TryRead(out _, out var invalid));

        Assert.IsType<FileNotFoundException>(notFound);
        Assert.Equal($"The script file \"{missing}\" was not found.", notFound.Message);
        Assert.IsType<SerializationException>(invalid);
        Assert.StartsWith("The script could not be read", invalid.Message);
    }

    [Fact]
    public void A_project_is_read_and_found_up_the_folder_tree()
    {
        var projectPath = System.IO.Path.Combine(_dir, "robot.pixproj");
        new FileSaver(projectPath).Save(new RobotizationProject { Name = "Robot" });
        var scriptPath = SaveScript(System.IO.Path.Combine("a", "b", "script.xml"));

        var project = new FileSaver(projectPath).ReadProject(out var exception);

        Assert.Null(exception);
        Assert.Equal("Robot", project.Name);
        Assert.Equal(projectPath, project.FilePath);
        // From a script two folders down, the project file above is found; from the project path
        // itself the result is null, and reading a script as a project also gives null.
        Assert.Equal(projectPath, new FileSaver(scriptPath).GetRobotizationProjectPath());
        Assert.Null(new FileSaver(projectPath).GetRobotizationProjectPath());
        Assert.Null(new FileSaver(scriptPath).ReadProject(out _));
    }

    [Fact]
    public void Parameters_and_activity_names_are_read()
    {
        var path = SaveScript("script.xml");
        var saver = new FileSaver(path);

        Assert.Equal("1", Assert.Single(saver.ReadParametrs(out _)).DefaultValueExpression);
        Assert.Equal("input", Assert.Single(saver.ReadParametersFromFile(path)).Name);
        // A missing file gives an empty list, with the error passed out through the out parameter
        // where the method has one.
        Assert.Empty(saver.ReadParametersFromFile(System.IO.Path.Combine(_dir, "none.xml")));
        Assert.Empty(new FileSaver(System.IO.Path.Combine(_dir, "none.xml")).ReadParametrs(out var error));
        Assert.IsType<FileNotFoundException>(error);
        // The container's child comes first: Childs is written before the container's own name.
        Assert.Equal(new[] { typeof(SampleActivity).FullName, typeof(SampleActivity).FullName, typeof(ContainerActivity).FullName },
            saver.ReadActivities(out _));
    }

    [Fact]
    public void Temp_files_are_found_and_deleted()
    {
        var path = System.IO.Path.Combine(_dir, "script.xml");
        var tempPath = FileSaver.GetTempFilePath(path);
        File.WriteAllText(tempPath, "");

        // The temporary file sits beside the script, its name prefixed with ~$.
        Assert.Equal(System.IO.Path.Combine(_dir, "~$script.xml"), tempPath);
        Assert.True(FileSaver.TempFileExists(path));
        FileSaver.DeleteTempFile(path);
        Assert.False(File.Exists(tempPath));
        Assert.False(FileSaver.TempFileExists(path));
    }
}
