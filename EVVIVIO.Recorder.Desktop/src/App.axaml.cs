/*
 * Starts the recorder's desktop app. The command-line arguments are parsed into options and an
 * element picker factory is built from them. A scraper window is then shown whose view model gets
 * that factory, a keyboard hook and a JSON-RPC connection over the named pipe the options name.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Desktop.Core.Input;
using Desktop.Core.Input.StandIn;
using EVVIVIO.Recorder.Desktop.Options;
using EVVIVIO.Recorder.Desktop.Rpc;
using EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;
using EVVIVIO.Recorder.Options;
using EVVIVIO.Recorder.Picker;
using EVVIVIO.Recorder.Picker.StandIn;
using EVVIVIO.Recorder.Rpc;

namespace EVVIVIO.Recorder.Desktop;

public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // With no arguments an empty list is parsed, so every option keeps its default.
            var options = RecorderApplicationOptions.Parse(desktop.Args ?? []);
            // Each document is loaded only when its path option was given; otherwise the factory
            // receives null for it.
            var pickerFactory = new DocumentElementPickerFactory(
                options.WebPagePath is null ? null : DocumentElementPickerFactory.LoadWebPage(options.WebPagePath),
                options.DesktopPath is null ? null : DocumentElementPickerFactory.LoadDesktop(options.DesktopPath),
                DocumentElementPickerFactory.ReadConsoleLines());

            // Closing the scraper window ends the app, whatever other windows are still open.
            desktop.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // CreateScraperViewModel takes every dependency as a parameter and adds fresh empty,
            // result and selection view models; the result view model shares the same options.
            desktop.MainWindow = new ScraperWindow
            {
                ViewModel = CreateScraperViewModel(options, pickerFactory, new WindowKeyboardHook(),
                    new PipeRpcStreamFactory(options.PipeName), new JsonRpcConnector())
            };
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// The scraper's view models as the window takes them.
    /// </summary>
    public static ScraperViewModel CreateScraperViewModel(
        IRecorderApplicationOptions options,
        IElementPickerFactory elementPickerFactory,
        IHookEventListener hookEventListener,
        IRpcStreamFactory rpcStreamFactory,
        IJsonRpcConnector jsonRpcConnector) =>
        new(rpcStreamFactory, jsonRpcConnector, elementPickerFactory, hookEventListener, options,
            new EmptyViewModel(), new ScrapingResultViewModel(options), new SelectionViewModel());
}
