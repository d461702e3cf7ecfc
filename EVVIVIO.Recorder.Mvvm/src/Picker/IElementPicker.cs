using BR.XPath;

namespace EVVIVIO.Recorder.Picker;

/// <summary>
/// Picks an element on the screen (a web page or the desktop) and reads the elements that
/// XPath settings find there.
/// </summary>
public interface IElementPicker
{
    /// <summary>
    /// Waits for the user's pick. Throws OperationCanceledException when the token is cancelled.
    /// </summary>
    Task<ElementPickResult?> PickElementAsync(ElementPickOptions options, CancellationToken cancellationToken);

    /// <summary>
    /// The columns of the repeating structure at the picked element: one column pattern per cell.
    /// </summary>
    Task<IReadOnlyList<XPathSettings>> GetStructureColumnsAsync(XPathSettings structure, CancellationToken cancellationToken);

    /// <summary>
    /// The text of every element that the settings find, in document order.
    /// </summary>
    Task<IReadOnlyList<string>> GetValuesAsync(XPathSettings settings, CancellationToken cancellationToken);
}
