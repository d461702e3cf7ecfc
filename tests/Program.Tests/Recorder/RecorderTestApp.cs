using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;

[assembly: AvaloniaTestApplication(typeof(Program.Tests.Recorder.RecorderTestApp))]
// One application and UI thread for the whole run: work that a view test leaves pending reaches
// Dispatcher.UIThread after the test, and a per-test reset then had it made off the session's thread.
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]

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
