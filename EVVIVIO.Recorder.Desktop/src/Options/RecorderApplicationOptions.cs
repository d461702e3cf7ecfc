/*
 * Turns the recorder's command-line arguments into options. Each flag's value is the argument
 * right after it, and a flag that is absent or has nothing after it keeps its default.
 */
using EVVIVIO.Recorder.Options;
using VALVINOR.Recorder;

namespace EVVIVIO.Recorder.Desktop.Options;

/// <summary>
/// The options the studio starts the recorder with:
/// --mode RecorderWeb|RecorderDesktop|PickerWeb|PickerDesktop, --variables a,b, --pipe NAME,
/// and the stand-in documents under the pickers: --page FILE.html, --desktop FILE.xml.
/// </summary>
public sealed class RecorderApplicationOptions : IRecorderApplicationOptions
{
    public const string DefaultPipeName = "EVVIVIO.Recorder.Scraper";

    public RecorderOrPickerMode StartupRecorderPickerMode { get; init; } = RecorderOrPickerMode.RecorderWeb;

    public IReadOnlyList<string> ScriptVariableNames { get; init; } = [];

    public string PipeName { get; init; } = DefaultPipeName;

    public string? WebPagePath { get; init; }

    public string? DesktopPath { get; init; }

    public static RecorderApplicationOptions Parse(IReadOnlyList<string> args)
    {
        // Finds the first occurrence of the flag: for ["--pipe", "P", "--mode"], --pipe gives "P"
        // and --mode gives null because nothing follows it.
        string? Value(string name)
        {
            var i = args.ToList().IndexOf(name);
            return i >= 0 && i + 1 < args.Count ? args[i + 1] : null;
        }

        // Enum.TryParse matches mode names case-sensitively, and a missing or unknown mode falls
        // back to RecorderWeb. Variables split on commas with blanks trimmed and dropped, so "a,
        // ,b" gives a and b.
        return new RecorderApplicationOptions
        {
            StartupRecorderPickerMode = Enum.TryParse<RecorderOrPickerMode>(Value("--mode"), out var mode) ? mode : RecorderOrPickerMode.RecorderWeb,
            ScriptVariableNames = Value("--variables")?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) ?? [],
            PipeName = Value("--pipe") ?? DefaultPipeName,
            WebPagePath = Value("--page"),
            DesktopPath = Value("--desktop")
        };
    }
}
