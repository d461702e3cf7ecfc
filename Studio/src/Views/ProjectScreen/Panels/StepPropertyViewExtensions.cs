/*
 * Connects each dialog-style interaction on a StepPropertyValueEditorViewModel to a handler that
 * runs against the view's own window. The handlers cover code and expression editors, element and
 * screen-region picking, file and folder pickers, hotkey capture and window hiding. Each Bind
 * method returns the registration from BindInteraction, and disposing it detaches that handler.
 * Most handlers run on RxApp.MainThreadScheduler, because they create, hide, minimize or show
 * Avalonia windows. Each handler answers the view model through context.SetOutput.
 */
using Activities.ML.Models;
using Avalonia.Layout;
using Avalonia.Platform.Storage;
using VALVINOR.Collections;
using VALVINOR.Core;
using VALVINOR.Engine;
using VALVINOR.Logic;
using BR.Master.FormModels;
using Images.Core;
using Evvivio.Common.Extensions;
using Evvivio.Common.FeatureFlags;
using ReactiveUI;
using Splat;
using Studio.Extensions;
using Studio.Helpers;
using Studio.Localization;
using Studio.Screens;
using Studio.Views.MLWizard;
using Studio.Views.ProjectScreen.Tools;
using Studio.ViewModels.Editors;
using Studio.ViewModels.MLWizard.NewViewModels;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Tools;
using Studio.Views.Editors;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Studio.Views.ProjectScreen.Panels;

internal static class StepPropertyViewExtensions
{
    /// <summary>
    /// Opens the editor window for the property and answers with Unit straight away.
    /// ShowCodeEditorWindowHandler does not await the dialog, so the interaction completes while
    /// the editor is still open.
    /// </summary>
    internal static IDisposable BindShowEditorDialogInteraction<TView>(this TView view)
               where TView : Avalonia.Controls.Control, ReactiveUI.IViewFor<StepPropertyValueEditorViewModel>
    {
        return view.BindInteraction(view.ViewModel, vm => vm.ShowEditorDialog,
        context =>
        {
            return Observable.Start(() =>
            {
                ShowCodeEditorWindowHandler(view.GetWindow(), context.Input);

                context.SetOutput(Unit.Default);
            }, ReactiveUI.RxApp.MainThreadScheduler);
        });
    }

    internal static IDisposable BindShowElementSelectorInteraction<TView>(this TView view)
        where TView : Avalonia.Controls.Control, ReactiveUI.IViewFor<StepPropertyValueEditorViewModel>
    {
        return view.BindInteraction(view.ViewModel, vm => vm.ShowVisualElementSelector,
            context => Observable.StartAsync(
                async () =>
                {
                    // The window is hidden so the user can point at elements behind it. The
                    // Disposable.Create guard shows it again when the lambda exits, whether
                    // selection succeeds or throws.
                    var window = view.GetWindow();
                    window.Hide();
                    using var _ = Disposable.Create(window, x => x.Show());

                    try
                    {
                        // actions for window hiding
                        var provider = context.Input.Provider;
                        // Set to false before each selection, so a value left on the provider does
                        // not carry into this pick.
                        provider.IgnoreSelection = false;
                        var elementData = await provider.SelectElementAsync(BR.Enums.ElementSelectorOptions.Selector);

                        // Reached only when selection succeeds. On an exception the output is
                        // never set, and the error is reported instead.
                        context.SetOutput(elementData);
                    }
                    catch (Exception ex)
                    {
                        // Shows the window before the error message so the message has a visible
                        // owner. The using guard calls Show once more on exit.
                        window.Show();
                        await Studio.Interactions.MessageInteractions.Error.Handle(ex);
                    }
                }, RxApp.MainThreadScheduler));
    }

    internal static IDisposable BindShowElementSelectorErrorInteraction<TView>(this TView view)
        where TView : Avalonia.Controls.Control, ReactiveUI.IViewFor<StepPropertyValueEditorViewModel>
    {
        // Answers the interaction with Unit on the main thread and shows no UI of its own.
        return view.BindInteraction(view.ViewModel, vm => vm.ShowElementSelectorError,
            context => Observable.Start(() =>
            {
                context.SetOutput(Unit.Default);
            }, ReactiveUI.RxApp.MainThreadScheduler));
    }

    internal static IDisposable BindShowScreenRegionSelectorInteraction<TView>(this TView view)
        where TView : Avalonia.Controls.Control, ReactiveUI.IViewFor<StepPropertyValueEditorViewModel>
    {
        return view.BindInteraction(
            view.ViewModel,
            vm => vm.ShowScreenRegionSelector,
            async (context) =>
            {
                // The window is minimized so it is not in the captured region. WindowState is
                // saved first so the finally block can restore maximized or normal state rather
                // than a fixed one.
                var currentWindow = view.GetWindow();
                var currentScreen = currentWindow.Screens.ScreenFromWindow(currentWindow);
                var selectorWindow = new Studio.Controls.PickRegionWindow();
                var initialState = currentWindow.WindowState;

                currentWindow.WindowState = Avalonia.Controls.WindowState.Minimized;

                try
                {
                    var virtualScreen = Locator.Current.GetRequiredService<IVirtualScreen>();

                    // Pre-capture happens only when the flag is on and the window is not fully
                    // transparent. The image becomes the picker's background.
                    if (Evvivio.Common.FeatureFlags.RpaFeatureManager.IsEnabled(Features.DisableScreenshotOnSnippingTool)
                        && currentWindow.ActualTransparencyLevel != Avalonia.Controls.WindowTransparencyLevel.Transparent)
                    {
                        // Waits after minimizing and before the screenshot, so the window has time
                        // to leave the screen before it is captured.
                        await Task.Delay(100);

                        // if current window has transparency or solid color background, we need to pre-capture the background screenshot
                        Picture? backgroundImage = virtualScreen.GetScreenshot(currentScreen?.WorkingArea.ToRectangle());
                        selectorWindow.SetBackgroundImage(backgroundImage);
                    }

                    // The dialog's bool result is ignored. The outcome is read from
                    // TryGetSelectedRegion after the dialog closes.
                    await selectorWindow.ShowDialog<bool>(currentWindow);

                    // A chosen region is captured afresh from the virtual screen. If nothing is
                    // chosen the output is null, so the caller can tell a cancel from a capture.
                    if (selectorWindow.TryGetSelectedRegion(out var region))
                    {
                        var rectangle = region.ToRectangle();
                        var picture = virtualScreen.GetScreenshot(rectangle);

                        context.SetOutput(picture);
                    }
                    else
                    {
                        context.SetOutput(null);
                    }
                }
                finally
                {
                    // Runs even if capture or the dialog throws, so the window is never left
                    // minimized.
                    currentWindow.WindowState = initialState;
                }
            });
    }

    internal static IDisposable BindShowFileDialogInteraction<TView>(this TView view)
        where TView : Avalonia.Controls.Control, ReactiveUI.IViewFor<StepPropertyValueEditorViewModel>
    {
        return view.BindInteraction(view.ViewModel, vm => vm.ShowFileDialog,
               context =>
            {
                return Observable.FromAsync(async () =>
                {
                    // When the property lists extensions, the same list is used as both label and
                    // pattern. For example, "*.txt" and "*.csv" give "(*.txt;*.csv|*.txt;*.csv)".
                    // An empty list falls back to the localized all-files filter.
                    var stepProperty = view.ViewModel.StepPropertyValue.Property;
                    var allowedFileExtensions = stepProperty.FilePathChooserFileExtensions;
                    var filters = FileDialogHelper.ParseFilters(allowedFileExtensions.Length > 0 ? $"({string.Join(';', allowedFileExtensions)}|{string.Join(';', allowedFileExtensions)})" : UIElements.OpenFileDialog_Filter_AllFiles);
                    var options = new FilePickerOpenOptions
                    {
                        AllowMultiple = false,
                        FileTypeFilter = filters
                    };
                    var file = await view.GetWindow().StorageProvider.OpenFilePickerAsync(options);
                    // Null when the picker is cancelled (an empty or null result) or when the item
                    // has no local path. Either case outputs a null FileInfo.
                    var path = file?.FirstOrDefault()?.TryGetLocalPath();

                    FileInfo? fileInfo = (path is not null) ? new(path) : null;

                    context.SetOutput(fileInfo);
                })
                .SubscribeOn(RxApp.MainThreadScheduler);
            });
    }

    internal static IDisposable BindShowDirectoryDialogInteraction<TView>(this TView view)
        where TView : Avalonia.Controls.Control, ReactiveUI.IViewFor<StepPropertyValueEditorViewModel>
    {
        return view.BindInteraction(view.ViewModel, vm => vm.ShowDirectoryDialog,
             context =>
            {
                return Observable.FromAsync(async () =>
                {
                    var options = new FolderPickerOpenOptions
                    {
                        AllowMultiple = false
                    };
                    var folder = await view.GetWindow().StorageProvider.OpenFolderPickerAsync(options);
                    // Takes only the first folder, since AllowMultiple is false. A cancel or a
                    // non-local folder yields null.
                    var path = folder?.FirstOrDefault()?.TryGetLocalPath();
                    var directoryInfo = (path is not null) ? new DirectoryInfo(path) : null;

                    context.SetOutput(directoryInfo);
                })
                .SubscribeOn(RxApp.MainThreadScheduler);
            });
    }

    internal static IDisposable BindShowHotKeyReaderInteraction<TView>(this TView view)
        where TView : Avalonia.Controls.Control, ReactiveUI.IViewFor<StepPropertyValueEditorViewModel>
    {
        return view.BindInteraction(view.ViewModel, vm => vm.ShowHotKeyReader,
            context =>
            {
                return Observable.StartAsync(async () =>
                {
                    var window = new HotkeyReaderView();
                    // Awaits the modal reader, so HotkeyArguments is read only after the user
                    // closes it.
                    await window.ShowDialog(view.GetWindow());

                    context.SetOutput(window.HotkeyArguments);
                }, ReactiveUI.RxApp.MainThreadScheduler);
            });
    }

    /// <summary>
    /// Picks an editor by the property's declared type: ExpressionArguments, FormFieldModel,
    /// DictionarySettings and TeachMLInputModel get dedicated editors, and anything else gets the
    /// expression/XPath editor. Each dedicated branch first replaces a missing or wrongly typed
    /// Value with a new default instance and stores it on the property, so the editor changes the
    /// object the step holds. The window opens modally over currentWindow but is not awaited.
    /// </summary>
    internal static void ShowCodeEditorWindowHandler(Avalonia.Controls.Window currentWindow, StepPropertyValueEditorViewModel stepPropertyValueEditorViewModel)
    {
        var stepPropertyValue = stepPropertyValueEditorViewModel.StepPropertyValue;
        var step = stepPropertyValueEditorViewModel.Step;
        var context = stepPropertyValueEditorViewModel.ScriptContext;
        var scriptDocument = stepPropertyValueEditorViewModel.ScriptDocument;

        var window = new Avalonia.Controls.Window
        {
            WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterOwner,
            Title = "Step: " + (step?.Title ?? string.Empty),
            UseLayoutRounding = true,
            ShowInTaskbar = false,
        };

        var property = stepPropertyValue.Property;
        if (property.Type.Equals(typeof(ExpressionArguments)))
        {
            if (stepPropertyValue.Value is not ExpressionArguments)
            {
                stepPropertyValue.Value = new ExpressionArguments();
            }

            // The step's FilePath expression is turned into a file path for the arguments editor
            // to import from. A null step or a missing FilePath property leaves filePath null.
            string? filePath = step?.PropertyValues.FirstOrDefault(arg => arg.PropertyName == "FilePath")?.Expression;
            if (!string.IsNullOrEmpty(filePath))
            {
                // A verbatim-style value such as @"scripts\a.cs" becomes scripts\a.cs. Replace
                // removes every '@' and every quote, not only the leading ones.
                if (filePath.StartsWith('@'))
                {
                    filePath = filePath.Replace("@", "").Replace("\"", "");
                }
                else
                {
                    filePath = filePath.Replace("\"", "");
                }

                // Paths starting with two separators (network shares) and paths containing ":"
                // plus a separator (drive roots) are kept as they are. Other paths are resolved
                // against the project tree folder, or the document's Catalog when there is no
                // tree. Path.Combine still returns filePath unchanged if it is rooted.
                if (!filePath.StartsWith($"{Path.DirectorySeparatorChar}{Path.DirectorySeparatorChar}"))
                {
                    if (!filePath.Contains($":{Path.DirectorySeparatorChar}"))
                    {
                        if (scriptDocument is not null)
                        {
                            filePath = Path.Combine(scriptDocument.ProjectTree?.DirectoryPath ?? scriptDocument.Catalog, filePath);
                        }
                    }
                }
            }

            // The editor gets only the arguments object, the script context and the import path.
            // StepPropertyValue and ScriptDocument are set to null explicitly.
            var control = new ExpressionArgumentsEditorView()
                {
                    ViewModel = new ExpressionArgumentsEditorViewModel((ExpressionArguments)stepPropertyValue.Value)
                    {
                        StepPropertyValue = null,
                        ScriptDocument = null,
                        Context = context,
                        ImportScriptFilePath = filePath,
                    }
                };

            window.Content = control;
            // Only this branch sets a fixed 800×500 size. The other editors keep the window's
            // default sizing.
            window.Width = 800;
            window.Height = 500;
        }
        else if (stepPropertyValue.Property.Type == typeof(FormFieldModel))
        {
            var formFieldModel = stepPropertyValue.Value as FormFieldModel;
            if (formFieldModel is null)
            {
                formFieldModel = new FormFieldModel();
                stepPropertyValue.Value = formFieldModel;
            }

            var viewModel = new FormFieldQueueViewModel(stepPropertyValue, step, scriptDocument, formFieldModel);
            var view = new FormFieldQueueView { ViewModel = viewModel };

            window.Content = view;
        }
        else if (property.Type.Equals(typeof(DictionarySettings)))
        {
            if (stepPropertyValue.Value is not DictionarySettings)
            {
                stepPropertyValue.Value = new DictionarySettings();
            }

            var viewModel = new DictionaryCreatorViewModel((DictionarySettings)stepPropertyValue.Value)
            {
                Step = step,
                StepPropertyValue = stepPropertyValue,
                ScriptDocument = scriptDocument,
                ScriptContext = context,
            };
            var view = new Controls.Creators.DictionaryCreator() { ViewModel = viewModel };
            window.Content = view;
        }
        else if (property.Type.Equals(typeof(TeachMLInputModel)))
        {
            // When Value already is a TeachMLInputModel, the pattern binds it to input. Otherwise
            // input is a new instance that is also stored back on the property.
            if (stepPropertyValue.Value is not TeachMLInputModel input)
            {
                input = new TeachMLInputModel();
                stepPropertyValue.Value = input;
            }

            var viewModel = new TeachMLWizardViewModel(Locator.Current.GetRequiredService<IFileSystem>(), input)
            {
                Step = step,
                StepPropertyValue = stepPropertyValue,
                ScriptDocument = scriptDocument,
            };
            var view = new TeachMLWizardView() { ViewModel = viewModel };

            window.Content = view;
        }
        else
        {
            ////default
            window.Title = stepPropertyValue.PropertyName;

            // scriptDocument may be null here, and then a null context manager is passed as well.
            var viewModel = PropertyEditorScreenViewModel.CreateExpressionOrXPathEditor(stepPropertyValue, step, scriptDocument, scriptDocument?.ContextManager);
            window.Content = new PropertyEditorScreenView() { ViewModel = viewModel };
        }

        // ShowDialog's task is discarded, so this method returns while the dialog is open.
        // Activate brings the new window to the front.
        window.ShowDialog(currentWindow);
        window.Activate();
    }

    internal static IDisposable BindHideWindowInteraction<TView>(this TView view)
        where TView : Avalonia.Controls.Control, ReactiveUI.IViewFor<StepPropertyValueEditorViewModel>
    {
        return view.BindInteraction(
            view.ViewModel,
            vm => vm.HideWindowInteraction,
            context => Observable.Start(() =>
            {
                // The caller always gets a disposable, Disposable.Empty when nothing is hidden, so
                // it can dispose the result without checking which path ran.
                var disposable = Disposable.Empty;
                // Hiding happens only when this flag is enabled. Otherwise the interaction answers
                // at once and leaves the window alone.
                if (!RpaFeatureManager.IsEnabled(Features.DisableHidingOfTheWindowOnSnippingTool))
                {
                    context.SetOutput(disposable);
                    return;
                }

                // Ensure the main thread is used to interact with Avalonia window
                disposable = view.GetWindow().HideHierarchy();

                context.SetOutput(disposable);
            }, ReactiveUI.RxApp.MainThreadScheduler));
    }
}
