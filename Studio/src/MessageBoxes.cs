using Avalonia.Controls;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using System.Threading.Tasks;

namespace Studio;

/// <summary>
/// The studio's message boxes: modal to their owner window.
/// </summary>
public static class MessageBoxes
{
    public static Task<ButtonResult> ShowAsync(Window owner, string message, string title,
        ButtonEnum buttons = ButtonEnum.Ok, Icon icon = Icon.None)
        => MessageBoxManager.GetMessageBoxStandard(title, message, buttons, icon).ShowWindowDialogAsync(owner);
}
