/*
 * A keyboard event reduced to the emulated key code it carries.
 */
using Desktop.Core.Keyboard;

namespace Desktop.Core.Input;

public interface IKeyboardEvent
{
    EmulatedKeyCode KeyCode { get; }
}
