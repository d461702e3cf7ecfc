/*
 * Makes the element picker for a given recorder or picker mode.
 */
using VALVINOR.Recorder;

namespace EVVIVIO.Recorder.Picker;

public interface IElementPickerFactory
{
    IElementPicker Create(RecorderOrPickerMode mode);
}
