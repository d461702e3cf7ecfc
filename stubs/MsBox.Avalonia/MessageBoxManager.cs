// Stand-in for MsBox.Avalonia (not served here): a plain modal message box with the asked buttons.
using Avalonia.Controls;
using Avalonia.Layout;
using MsBox.Avalonia.Enums;

namespace MsBox.Avalonia;

public static class MessageBoxManager
{
    public static IMsBox<ButtonResult> GetMessageBoxStandard(string title, string text,
        ButtonEnum buttons = ButtonEnum.Ok, Icon icon = Icon.None)
        => new MessageBoxStandard(title, text, buttons, icon);
}

/// <summary>
/// Only the owned-dialog call is offered in this stub, unlike MsBox.Avalonia, whose IMsBox also has
/// ShowAsync and other show methods.
/// </summary>
public interface IMsBox<T>
{
    Task<T> ShowWindowDialogAsync(Window owner);
}

internal sealed class MessageBoxStandard(string title, string text, ButtonEnum buttons, Icon icon) : IMsBox<ButtonResult>
{
    public async Task<ButtonResult> ShowWindowDialogAsync(Window owner)
    {
        var result = ButtonResult.None;
        var window = new Window
        {
            Title = title,
            SizeToContent = SizeToContent.WidthAndHeight,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            CanResize = false
        };
        var panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        foreach (var button in ButtonsOf(buttons))
        {
            var b = new Button { Content = button.ToString(), Name = button.ToString(), Margin = new(4) };
            b.Click += (_, _) => { result = button; window.Close(); };
            panel.Children.Add(b);
        }
        // The icon shows as its name in brackets before the text in this stub, unlike
        // MsBox.Avalonia, which draws an image.
        window.Content = new StackPanel
        {
            Margin = new(12),
            MaxWidth = 600,
            Children =
            {
                new TextBlock { Text = icon == Icon.None ? text : $"[{icon}] {text}", TextWrapping = global::Avalonia.Media.TextWrapping.Wrap },
                panel
            }
        };
        await window.ShowDialog(owner);
        return result;
    }

    private static ButtonResult[] ButtonsOf(ButtonEnum buttons) => buttons switch
    {
        ButtonEnum.YesNo => [ButtonResult.Yes, ButtonResult.No],
        _ => [ButtonResult.Ok]
    };
}
