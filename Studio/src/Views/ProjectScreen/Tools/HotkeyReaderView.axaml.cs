using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Studio.Localization;
using Studio.Models;

namespace Studio.Views.ProjectScreen.Tools;

/// <summary>
/// Reads a key combination: the last one pressed is kept, OK closes with it, Cancel closes with
/// none.
/// </summary>
public partial class HotkeyReaderView : Window
{
    public HotkeyReaderView()
    {
        InitializeComponent();
        Title = UIElements.HotkeyReader_Title;
        PromptText.Text = UIElements.HotkeyReader_Prompt;
        CancelButton.Content = UIElements.HotkeyReader_Cancel;
        // Tunnelling, so the buttons never take the keys as their own.
        AddHandler(KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
        OkButton.Click += (_, _) => Close();
        CancelButton.Click += (_, _) =>
        {
            HotkeyArguments = null;
            Close();
        };
    }

    public HotkeyArguments? HotkeyArguments { get; private set; }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        e.Handled = true;
        // A modifier alone is not a combination yet.
        if (e.Key is Key.LeftCtrl or Key.RightCtrl or Key.LeftShift or Key.RightShift or Key.LeftAlt or Key.RightAlt or Key.LWin or Key.RWin)
            return;

        HotkeyArguments = new HotkeyArguments { Key = e.Key, Modifiers = e.KeyModifiers };
        HotkeyText.Text = HotkeyArguments.ToString();
        OkButton.IsEnabled = true;
    }
}
