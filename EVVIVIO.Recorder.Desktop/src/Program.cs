/*
 * Starts the desktop app: builds an Avalonia app from App with platform detection and ReactiveUI,
 * then runs it under the classic desktop lifetime.
 */
using Avalonia;
using Avalonia.ReactiveUI;

namespace EVVIVIO.Recorder.Desktop;

internal static class Program
{
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .UseReactiveUI();
}
