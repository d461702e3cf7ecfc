using VALVINOR.Recorder;

namespace EVVIVIO.Recorder.Options;

public interface IRecorderApplicationOptions
{
    /// <summary>
    /// The mode the studio started the recorder in.
    /// </summary>
    RecorderOrPickerMode StartupRecorderPickerMode { get; }

    /// <summary>
    /// The script's variables that an XPath attribute can be bound to.
    /// </summary>
    IReadOnlyList<string> ScriptVariableNames { get; }
}
