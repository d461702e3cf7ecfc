using BR.XPath;

namespace EVVIVIO.Recorder.Picker;

/// <summary>
/// A picked element; its XPath settings are null when the picker could not make them.
/// </summary>
public sealed record ElementPickResult(XPathSettings? XPathSettings);
