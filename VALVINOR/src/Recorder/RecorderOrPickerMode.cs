namespace VALVINOR.Recorder;

/// <summary>
/// What the recorder is doing: recording actions or picking one element, on the desktop or on a
/// web page.
/// </summary>
public enum RecorderOrPickerMode
{
    None,
    RecorderDesktop,
    RecorderWeb,
    PickerDesktop,
    PickerWeb
}
