// Stand-in activity package: plain activities that do their work for real.
using System.IO;
using System.Threading;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;

namespace Stub.ActivityPackage;

[ScreenName("Write text file")]
[Description("Writes the text into the file.")]
public class WriteTextFile : Activity
{
    public string FilePath { get; set; } = string.Empty;

    public string Text { get; set; } = string.Empty;

    public override void Execute(int? optionID) => File.WriteAllText(FilePath, Text);
}

[ScreenName("Read text file")]
[Description("Reads the file's text.")]
public class ReadTextFile : Activity
{
    public string FilePath { get; set; } = string.Empty;

    [IsOut]
    public string Text { get; set; } = string.Empty;

    public override void Execute(int? optionID) => Text = File.ReadAllText(FilePath);
}

[ScreenName("Delay")]
[Description("Waits the given milliseconds.")]
public class Delay : Activity
{
    public int Milliseconds { get; set; } = 1000;

    public override void Execute(int? optionID) => Thread.Sleep(Milliseconds);
}
