namespace Desktop.Core.Keyboard;

/// <summary>
/// Virtual key codes.
/// </summary>
public enum EmulatedKeyCode
{
    VK_ESCAPE = 0x1B,
    VK_K = 0x4B,
    VK_LCONTROL = 0xA2
}
