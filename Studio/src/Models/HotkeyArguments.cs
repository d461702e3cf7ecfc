using Avalonia.Input;

namespace Studio.Models;

/// <summary>
/// A key combination: the key and the modifiers held with it, e.g. Ctrl+Shift+F5.
/// </summary>
public class HotkeyArguments
{
    public Key Key { get; set; }

    public KeyModifiers Modifiers { get; set; }

    public override string ToString()
    {
        return new KeyGesture(Key, Modifiers).ToString();
    }
}
