using Avalonia;
using Avalonia.ReactiveUI;
using System;
using System.IO;

namespace Studio;

internal static class Program
{
    /// <summary>
    /// Studio &lt;script file&gt;: opens the main window for the project that holds the script.
    /// </summary>
    [STAThread]
    public static int Main(string[] args)
    {
        if (args.Length < 1 || !File.Exists(args[0]))
        {
            Console.Error.WriteLine("Usage: Studio <script file>");
            return 1;
        }

        App.ScriptPath = Path.GetFullPath(args[0]);
        return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace()
            .UseReactiveUI();
}
