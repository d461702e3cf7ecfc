/*
 * Covers several engine pieces: variables whose type follows their value, a profiler that sums
 * call counts and times per step, and a parser that pulls namespace imports out of user C# code.
 * It also checks licence validation and deletion. Each test builds its own objects; the deletion
 * test changes XDG_DATA_HOME for the process and restores it in finally, so the change does not
 * reach other tests.
 */
using System.ComponentModel;
using Evvivio.Activities;
using QLicense;
using VALVINOR.Engine;
using VALVINOR.Engine.Profiling;
using VALVINOR.Logic.Params;
using Xunit;

namespace Program.Tests.Engine;

public class EngineTests
{
    [Fact]
    public void A_variable_type_follows_its_value_and_survives_save_and_load()
    {
        var variable = new Variable { Name = "items" };
        var changed = new List<string>();
        variable.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        // Setting Value raises four notifications in the order checked below and fixes Type to the
        // value's runtime type.
        variable.Value = new List<string>();
        // The copy keeps Name and Type but not Value.
        var loaded = DataContractObjectCloner.Clone(variable);

        Assert.Equal(typeof(List<string>), variable.Type);
        Assert.Equal("List<string>", variable.TypeRepresentation);
        Assert.Equal(new[] { "Value", "TypeRepresentation", "TypeString", "Type" }, changed);
        Assert.Equal("items", loaded.Name);
        Assert.Equal(typeof(List<string>), loaded.Type);
        Assert.Null(loaded.Value);

        // Setting Value to null keeps the last type.
        variable.Value = null;
        Assert.Equal(typeof(List<string>), variable.Type);
    }

    [Fact]
    public void A_loaded_variable_error_lists_notify()
    {
        // A copy made by the cloner still raises notifications when its error lists change.
        var loaded = DataContractObjectCloner.Clone(new Variable());
        var changed = new List<string>();
        loaded.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        loaded.NameErrors.Add("taken");
        loaded.DefaultValueErrors.Add("bad");

        Assert.True(loaded.HaveNameErrors && loaded.HaveDefaultValueErrors);
        Assert.Equal("bad" + Environment.NewLine, loaded.DefaultValueErrorString);
        Assert.Equal(new[] { "HaveNameErrors", "NameErrorString", "HaveDefaultValueErrors", "DefaultValueErrorString" }, changed);
    }

    [Fact]
    public void The_profiler_counts_per_step_and_start_clears()
    {
        var profiler = new Profiler();
        // Rows are keyed by step ID alone: s1 in two scripts merges into one row with 3 calls and
        // 10 + 20 + 30 = 60 ms, keeping the first script name and title it saw.
        profiler.ProfileStep("main", "/main.xml", "s1", "First", 10);
        profiler.ProfileStep("other", "/other.xml", "s1", "Renamed", 20);
        profiler.ProfileStep("main", "/main.xml", "s1", "First", 30);
        profiler.ProfileStep("main", "/main.xml", "s2", "Second", 5);

        var first = profiler.Data[0];
        Assert.Equal(("main", "First", 3, 60L), (first.ScriptName, first.StepTitle, first.CallCount, first.TotalMilliseconds));
        Assert.Equal((1, 5L), (profiler.Data[1].CallCount, profiler.Data[1].TotalMilliseconds));

        // The clone keeps its two rows after Start empties the original.
        var clone = profiler.Clone();
        profiler.Start();

        Assert.True(profiler.IsRunning);
        Assert.Empty(profiler.Data);
        Assert.Equal(2, clone.Data.Count);
    }

    [Fact]
    public void The_code_parser_takes_out_tilde_and_using_namespaces()
    {
        // Both a using line and a line starting with ~ count as imports, and the ~ one comes first
        // in the result; the import lines and the trailing newline are removed from the code.
        var result = UserCSharpCodeParser.Parse("using System.Text;\n~System.Xml;\nvar x = new StringBuilder();\n");

        Assert.Equal(new[] { "System.Xml", "System.Text" }, result.ImportedNamespaces);
        Assert.Equal("var x = new StringBuilder();", result.TrimmedCSharpCode);
        Assert.Empty(UserCSharpCodeParser.Parse("return 1;").ImportedNamespaces);
    }

    [Fact]
    public void Licence_validation_refuses_without_a_certificate()
    {
        // An empty temporary file serves as the licence path.
        var path = System.IO.Path.GetTempFileName();

        var byText = Validate.ValidateLicense("bGljZW5jZQ==");
        var byPath = new ValidateLicense().ValidateLicenseByPath(path);

        // The text entry point and the path entry point both report the missing certificate.
        Assert.Equal(LicenseStatus.X509CertificateNotFound, byText.Status);
        Assert.Equal(LicenseStatus.X509CertificateNotFound, byPath.Status);
        Assert.Equal("The licence certificate is missing or invalid.", byPath.ValidationMsg);
        File.Delete(path);
    }

    [Fact]
    public void Deleting_the_licence_removes_the_stored_file_and_reports_a_missing_one()
    {
        var dataHome = Directory.CreateTempSubdirectory("valvinor-data-").FullName;
        var saved = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // On Linux, .NET takes LocalApplicationData from XDG_DATA_HOME, so the licence folder
        // lands in the temporary directory, as the StartsWith check confirms.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        try
        {
            var file = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "license.lic");
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, "stored");
            var deleted = 0;
            EventHandler handler = (_, _) => deleted++;
            // LicenseDeleted is static, so the handler is removed again after use.
            Validate.LicenseDeleted += handler;

            // The first call deletes the file and gives an empty error; the second finds no file
            // and gives the message checked below.
            Assert.True(Validate.TryDeleteLicense(out var noError));
            Assert.False(Validate.TryDeleteLicense(out var error));
            Validate.LicenseDeleted -= handler;

            Assert.StartsWith(dataHome, file);
            Assert.False(File.Exists(file));
            Assert.Equal("", noError);
            Assert.Equal("License file doesn't exist!", error);
            // The event fires once, for the successful deletion only.
            Assert.Equal(1, deleted);
        }
        finally
        {
            // Restores the variable and removes the folder even when an assertion fails.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", saved);
            Directory.Delete(dataHome, recursive: true);
        }
    }
}
