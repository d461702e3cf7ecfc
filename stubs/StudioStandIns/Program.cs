// Stand-in launcher: starts the studio with the stand-in screen and element selector.
// StudioStandIns <script file> [--page <html file>]
using Avalonia;
using Avalonia.ReactiveUI;
using Images.Core;
using Splat;
using Studio;
using Studio.Selectors;
using System;
using System.IO;
using System.Linq;

namespace StudioStandIns;

internal static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        var pageIndex = Array.IndexOf(args, "--page");
        var page = pageIndex >= 0 && pageIndex + 1 < args.Length ? args[pageIndex + 1] : null;
        var rest = pageIndex >= 0 ? args.Where((_, i) => i != pageIndex && i != pageIndex + 1).ToArray() : args;
        if (rest.Length < 1 || !File.Exists(rest[0]) || (page is not null && !File.Exists(page)))
        {
            Console.Error.WriteLine("Usage: StudioStandIns <script file> [--page <html file>]");
            return 1;
        }

        App.ScriptPath = Path.GetFullPath(rest[0]);
        return AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace()
            .UseReactiveUI()
            .AfterSetup(_ =>
            {
                Locator.CurrentMutable.RegisterConstant<IVirtualScreen>(new BlankVirtualScreen());
                if (page is not null)
                    Locator.CurrentMutable.RegisterConstant<IElementSelectorProvider>(new ConsolePageElementSelector(page, Console.In, Console.Out));
            })
            .StartWithClassicDesktopLifetime(rest);
    }
}
