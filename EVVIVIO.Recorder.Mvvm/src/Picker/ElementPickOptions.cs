namespace EVVIVIO.Recorder.Picker;

public sealed class ElementPickOptions
{
    /// <summary>
    /// Only top-level elements (windows) can be picked.
    /// </summary>
    public bool RootElementOnly { get; init; }

    /// <summary>
    /// While it reads true, picks are ignored.
    /// </summary>
    public IObservable<bool> IgnoreSelection { get; init; }

    /// <summary>
    /// The picker's own process's windows can't be picked.
    /// </summary>
    public bool IgnoreCurrentProcess { get; init; }
}
