namespace VALVINOR.Logic.Steps.Events;

/// <summary>
/// Событие изменения масштаба холста.
/// </summary>
public class ScriptDocumentScaleChangedEventArgs
{
    /// <summary>
    /// Set by whoever raises the event; no range is checked here.
    /// </summary>
    public double ScriptDocumentScale { get; set; }
}
