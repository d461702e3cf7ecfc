// Stand-in activity package: activities whose properties show the studio's step property editors,
// one kind of editor each. They do their work for real on what the editor gives them.
using System.IO;
using System.Linq;
using Activities.ML.Models;
using BR.XPath;
using Evvivio.Common;
using VALVINOR.Collections;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;

namespace Stub.ActivityPackage;

[ScreenName("Run script")]
[Description("Names a script and the arguments it is given (the arguments editor).")]
public class RunScript : Activity
{
    [FilePathChooser("*.pix")]
    public string FilePath { get; set; } = string.Empty;

    public ExpressionArguments Arguments { get; set; } = new();

    [IsOut]
    public string Summary { get; set; } = string.Empty;

    public override void Execute(int? optionID) =>
        Summary = FilePath + "(" + string.Join(", ", Arguments.Select(a => a.ArgumentName + " = " + a.Expression)) + ")";
}

[ScreenName("Build dictionary")]
[Description("Builds a dictionary of keys and value expressions (the dictionary editor).")]
public class BuildDictionary : Activity
{
    public DictionarySettings Dictionary { get; set; } = new();

    [IsOut]
    public int Count { get; set; }

    public override void Execute(int? optionID) => Count = Dictionary.ArgumentsToCompile.Count;
}

[ScreenName("Teach model")]
[Description("Takes training data: a delimited file and its columns (the training data wizard).")]
public class TeachModel : Activity
{
    public TeachMLInputModel Training { get; set; } = new();

    [IsOut]
    public string Label { get; set; } = string.Empty;

    public override void Execute(int? optionID) => Label = Training.ColumnData?.FirstOrDefault(c => c.IsLabel)?.ColumnName ?? string.Empty;
}

[ScreenName("Count lines")]
[Description("Counts the lines of a text file (the file picker).")]
public class CountLines : Activity
{
    [FilePathChooser("*.txt", "*.csv")]
    public string FilePath { get; set; } = string.Empty;

    [IsOut]
    public int Lines { get; set; }

    public override void Execute(int? optionID) => Lines = File.ReadAllLines(FilePath).Length;
}

[ScreenName("List folder")]
[Description("Lists the files of a folder (the folder picker).")]
public class ListFolder : Activity
{
    public DirectoryPath Folder { get; set; }

    [IsOut]
    public string[] Files { get; set; } = [];

    public override void Execute(int? optionID) => Files = new DirectoryInfo(Folder).GetFiles().Select(f => f.Name).ToArray();
}

[ScreenName("Click element")]
[Description("Names an element of a page by its XPath (the element selector).")]
public class ClickElement : Activity
{
    public XPathSettings Element { get; set; }

    [IsOut]
    public string XPath { get; set; } = string.Empty;

    public override void Execute(int? optionID) => XPath = Element?.XPath ?? string.Empty;
}

[ScreenName("Show message")]
[Description("Shows a text (a plain expression).")]
public class ShowMessage : Activity
{
    public string Text { get; set; } = "\"Hello\"";

    [IsOut]
    public string Shown { get; set; } = string.Empty;

    public override void Execute(int? optionID) => Shown = Text;
}
