using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;

[assembly: AvaloniaTestApplication(typeof(Program.Tests.Recorder.RecorderTestApp))]

namespace Program.Tests.Recorder;

/// <summary>
/// The headless application of the view tests: the recorder's App with its theme and resources.
/// </summary>
public static class RecorderTestApp
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<EVVIVIO.Recorder.Desktop.App>()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions())
            .UseReactiveUI();
}
