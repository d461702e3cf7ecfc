/*
 * Starts the studio's desktop app on the script in ScriptPath, building the main window's view
 * model from that path.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Studio.ViewModels;
using Studio.Views;

namespace Studio;

public partial class App : Application
{
    /// <summary>
    /// The script the studio was started on: the first argument.
    /// </summary>
    public static string? ScriptPath { get; set; }

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Without a script path no main window is created.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop && ScriptPath is not null)
        {
            desktop.MainWindow = new MainWindow
            {
                ViewModel = new MainWindowViewModel(ScriptPath)
            };
        }

        base.OnFrameworkInitializationCompleted();
    }
}
