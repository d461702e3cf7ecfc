/*
 * Headless UI tests for the studio's step property editors. Each test saves a script with one
 * EditorsActivity step to a temp folder, opens it in MainWindow with that step selected, and
 * clicks a property's edit button. It then drives the dialog or fake service that opens and checks
 * the StepPropertyValue it changed. The fakes are a storage provider, element selector and virtual
 * screen: the storage provider is set on the window by reflection, and the others are registered
 * through Splat's Locator. Settle pumps the dispatcher after each action, and Dispose closes the
 * window and deletes the temp folder.
 */
extern alias studio;

using System.Reflection;
using System.Reactive;
using System.Reactive.Linq;
using Activities.ML.Models;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Avalonia.VisualTree;
using studio::BR.Enums;
using studio::BR.Master.FormModels;
using BR.XPath;
using studio::Images.Core;
using Program.Tests.Common;
using Splat;
using studio::Studio.Controls;
using studio::Studio.Controls.Creators;
using studio::Studio.Helpers;
using studio::Studio.Models;
using studio::Studio.Selectors;
using studio::Studio.ViewModels;
using studio::Studio.Views;
using studio::Studio.Views.Editors;
using studio::Studio.Views.MLWizard;
using studio::Studio.Views.ProjectScreen.Panels;
using studio::Studio.Views.ProjectScreen.Tools;
using VALVINOR.Collections;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using Xunit;
using Path = System.IO.Path;

namespace Program.Tests.StudioEditors;

/// <summary>One property per kind of editor.</summary>
public class EditorsActivity : Activity
{
    /// <summary>
    /// Each property's type brings a different editor. SelectingAStepShowsAnEditorForEachProperty
    /// expects one editor for each of these ten properties.
    /// </summary>
    public ExpressionArguments Arguments { get; set; }
    public FormFieldModel Form { get; set; }
    public DictionarySettings Dictionary { get; set; }
    public TeachMLInputModel Training { get; set; }
    /// <summary>
    /// These patterns are expected to reach the file picker's filter in
    /// PickersChoiceLandsInTheValueAndCancelLeavesIt.
    /// </summary>
    [FilePathChooser("*.txt", "*.csv")]
    public string FilePath { get; set; }
    public Evvivio.Common.DirectoryPath Folder { get; set; }
    public HotkeyArguments Hotkey { get; set; }
    public XPathSettings Element { get; set; }
    public Picture Region { get; set; }
    /// <summary>
    /// The default is a C# string literal expression, quotes included.
    /// </summary>
    public string Text { get; set; } = "\"a\"";
    public override void Execute(int? optionID) { }
}

/// <summary>
/// Tests in one xUnit collection do not run in parallel, so feature-flag settings made through
/// RpaFeatureManagerCollection stay within a single test.
/// </summary>
[Collection(RpaFeatureManagerCollection.Name)]
public class StepPropertyEditorTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own temp folder.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;
    private MainWindow _window;

    public void Dispose()
    {
        // Tests that never call Open leave the window null.
        if (_window is not null)
        {
            // Settling before the close runs jobs still queued against the open window, and
            // settling after lets the close handlers finish.
            Settle();
            _window.Close();
            Settle();
        }
        Directory.Delete(_dir, true);
    }

    /// <summary>The studio on a script of one EditorsActivity step, that step selected.</summary>
    private StepPropertyValue Open(Action<AbstractStep> arrange = null)
    {
        var script = new Script();
        var step = StepFactory.Create(typeof(EditorsActivity));
        arrange?.Invoke(step);
        script.Logic.Add(step);
        var path = Path.Combine(_dir, "main.pix");
        // The script is saved to disk because the main window's view model loads from a path.
        new FileSaver(path).Save(script);

        _window = new MainWindow { ViewModel = new MainWindowViewModel(path) };
        _window.Show();
        _window.ViewModel.SelectedStep = _window.ViewModel.Steps[0];
        Settle();
        // The first property's value is returned; tests that need another property use Editor or
        // Edit.
        return _window.ViewModel.SelectedStep.PropertyValues[0];
    }

    private StepPropertyValueEditorView Editor(string name) =>
        _window.GetVisualDescendants().OfType<StepPropertyValueEditorView>().Single(v => v.ViewModel!.StepPropertyValue.PropertyName == name);

    /// <summary>Clicks the property's edit button and gives its value.</summary>
    private StepPropertyValue Edit(string name)
    {
        var editor = Editor(name);
        Click(editor.FindControl<Button>("EditButton")!);
        return editor.ViewModel!.StepPropertyValue;
    }

    /// <summary>Runs the UI jobs, those that they queue, and those that handlers finishing on other threads post.</summary>
    private static void Settle()
    {
        // Ten rounds, each with a 5 ms sleep, a render tick and RunJobs, give work posted from
        // other threads time to land back on the UI thread.
        for (var i = 0; i < 10; i++)
        {
            Thread.Sleep(5);
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            Dispatcher.UIThread.RunJobs();
        }
    }

    private static void Click(Button button)
    {
        // The command the view bound to the button, or the button's own click handlers.
        if (button.Command is { } command)
            command.Execute(button.CommandParameter);
        else
            button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Settle();
    }

    /// <summary>
    /// The dialog is taken to be the most recently opened window the main window owns.
    /// </summary>
    private Window Dialog() => _window.OwnedWindows.Last();

    [AvaloniaFact]
    public void SelectingAStepShowsAnEditorForEachProperty()
    {
        Open();

        var editors = _window.GetVisualDescendants().OfType<StepPropertyValueEditorView>().ToList();
        Assert.Equal(10, editors.Count);
        Assert.Equal(_window.ViewModel!.SelectedStep!.PropertyValues, editors.Select(e => e.ViewModel!.StepPropertyValue));
    }

    [AvaloniaTheory]
    [InlineData("Arguments", typeof(ExpressionArgumentsEditorView))]
    [InlineData("Form", typeof(FormFieldQueueView))]
    [InlineData("Dictionary", typeof(DictionaryCreator))]
    [InlineData("Training", typeof(TeachMLWizardView))]
    [InlineData("Text", typeof(PropertyEditorScreenView))]
    public void EachTypeOpensItsDialogAndItsEditStaysInTheValue(string property, Type dialog)
    {
        Open();

        var value = Edit(property);

        var content = Dialog().Content!;
        Assert.IsType(dialog, content);
        // Each dialog gets one change: the Add commands add one item, and the other two get a
        // value set.
        switch (content)
        {
            case ExpressionArgumentsEditorView v: v.ViewModel!.AddCommand.Execute().Subscribe(); break;
            case FormFieldQueueView v: v.ViewModel!.AddCommand.Execute().Subscribe(); break;
            case DictionaryCreator v: v.ViewModel!.AddCommand.Execute().Subscribe(); break;
            case TeachMLWizardView v: v.ViewModel!.TrainingDataFilePath = "data.csv"; break;
            case PropertyEditorScreenView v: v.ViewModel!.Expression = "1 + 1"; break;
        }
        // The change is read back through the step's value, so the test checks that the dialog
        // wrote into the value and did not only change its own copy. Text has no object value, so
        // its expression is read instead.
        Object edited = value.Value switch
        {
            ExpressionArguments a => a.Count,
            FormFieldModel f => f.Fields.Count,
            DictionarySettings d => d.ArgumentsToCompile.Count,
            TeachMLInputModel t => t.TrainingDataFilePath,
            _ => value.Expression,
        };
        // Each Add adds one item, so the list editors expect a count of 1.
        Assert.Equal(property switch { "Training" => "data.csv", "Text" => "1 + 1", _ => (object)1 }, edited);
    }

    [AvaloniaFact]
    public void ArgumentsEditorOpensOverAValueOfAnotherTypeWithArgumentsOfItsOwn()
    {
        // A plain string goes where ExpressionArguments is expected.
        Open(step => step.PropertyValues.Single(v => v.PropertyName == "Arguments").Value = "x");

        var value = Edit("Arguments");

        Assert.IsType<ExpressionArgumentsEditorView>(Dialog().Content);
        // The editor replaces the string with its own empty ExpressionArguments instead of failing
        // on the string.
        Assert.Empty(Assert.IsType<ExpressionArguments>(value.Value));
    }

    [AvaloniaTheory]
    [InlineData(true)]
    [InlineData(false)]
    public void ArgumentsEditorImportsTheParametersOfTheScriptItsStepNames(bool relative)
    {
        var child = Path.Combine(_dir, "lib", "child.pix");
        Directory.CreateDirectory(Path.GetDirectoryName(child)!);
        var childScript = new Script();
        childScript.Parameters.Add(new Parameter { Name = "Count", DefaultValueExpression = "3" });
        new FileSaver(child).Save(childScript);

        // Relative to the script's folder as a verbatim string, or absolute as a plain one.
        var expression = relative ? $"@\"lib{Path.DirectorySeparatorChar}child.pix\"" : $"\"{child}\"";
        Open(step => step.PropertyValues.Single(v => v.PropertyName == "FilePath").Expression = expression);
        var value = Edit("Arguments");

        var editor = (ExpressionArgumentsEditorView)Dialog().Content!;
        // Both forms must resolve to the same absolute path; the relative one resolves against the
        // script's folder.
        Assert.Equal(child, editor.ViewModel!.ImportScriptFilePath);
        editor.ViewModel.ImportCommand.Execute().Subscribe();
        var argument = Assert.Single((ExpressionArguments)value.Value);
        // The child script's parameter Count, with default "3", becomes one argument.
        Assert.Equal(("Count", "3"), (argument.ArgumentName, argument.Expression));
    }

    [AvaloniaTheory]
    [InlineData("FilePath", "picked.txt")]
    [InlineData("FilePath", null)]
    [InlineData("Folder", "picked")]
    [InlineData("Folder", null)]
    public void PickersChoiceLandsInTheValueAndCancelLeavesIt(string property, string picked)
    {
        // A null pick stands for the user cancelling.
        var storage = new FakeStorage(picked is null ? null : Path.Combine(_dir, picked));
        Open();
        // Headless windows have no storage provider of their own: the window is given the fake.
        typeof(TopLevel).GetField("_storageProvider", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(_window, storage.Provider());

        var value = Edit(property);

        // A pick becomes a verbatim string of the full path; on cancel the expression stays null.
        Assert.Equal(picked is null ? null : $"@\"{Path.Combine(_dir, picked)}\"", value.Expression);
        if (property == "FilePath")
            Assert.Equal(["*.txt", "*.csv"], storage.Filters!.Single().Patterns);
    }

    [AvaloniaFact]
    public void HotkeyReadLandsInTheValue()
    {
        Open();

        var value = Edit("Hotkey");
        var reader = (HotkeyReaderView)Dialog();
        // Presses Ctrl+F5 in the reader before confirming with OK.
        reader.KeyPress(Key.F5, RawInputModifiers.Control, PhysicalKey.F5, null);
        Click(reader.FindControl<Button>("OkButton")!);

        var hotkey = Assert.IsType<HotkeyArguments>(value.Value);
        Assert.Equal((Key.F5, KeyModifiers.Control), (hotkey.Key, hotkey.Modifiers));
    }

    [AvaloniaTheory]
    [InlineData(false)]
    [InlineData(true)]
    public void ElementSelectorHidesTheWindowAndGivesTheElementOrShowsTheError(bool fails)
    {
        var settings = new XPathSettings([new XPathNode("html", []), new XPathNode("body", [])]);
        // The selector either throws, like a failed selection, or returns the html/body settings.
        var selector = new FakeSelector(() => fails ? throw new InvalidOperationException("No element at //nav") : settings);
        Locator.CurrentMutable.RegisterConstant<IElementSelectorProvider>(selector);
        Open();
        // The window is set after Open because it is only created there.
        selector.Window = _window;

        var value = Edit("Element");

        // The main window was hidden while selection ran and is shown again afterwards, whether
        // the selection failed or not.
        Assert.False(selector.WindowVisibleWhileSelecting);
        Assert.True(_window.IsVisible);
        if (fails)
        {
            // The error is shown in a dialog that contains the exception's message.
            var box = Dialog();
            Assert.Contains(box.GetVisualDescendants().OfType<TextBlock>(), t => t.Text?.Contains("No element at //nav") == true);
            box.Close();
            Settle();
            Assert.Null(value.XPathSettings);
        }
        else
        {
            Assert.Same(settings, value.XPathSettings);
            // The editor shows the nodes html and body as the path /html/body.
            Assert.Equal("/html/body", Editor("Element").ViewModel!.Text);
            // Edit opens the picked element's XPath settings.
            Edit("Element");
            Assert.True(Assert.IsType<PropertyEditorScreenView>(Dialog().Content).ViewModel!.IsXPathEditor);
        }
    }

    [AvaloniaTheory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void ScreenRegionGivesThePictureOfTheRegionOrNoneOnCancel(bool cancel, bool hideWindows)
    {
        // A null in a using declaration is skipped at disposal, so the flag is set only when
        // hideWindows is true.
        using var _ = hideWindows ? RpaFeatureManagerCollection.Use("""{"DisableHidingOfTheWindowOnSnippingTool": true}""") : null;
        Locator.CurrentMutable.RegisterConstant<IVirtualScreen>(new FakeScreen());
        Open();

        var value = Edit("Region");
        var picker = (PickRegionWindow)Dialog();
        Settle();
        // The picker is expected to minimize the main window in all three cases.
        Assert.Equal(WindowState.Minimized, _window.WindowState);
        if (cancel)
        {
            picker.KeyPress(Key.Escape, RawInputModifiers.None, PhysicalKey.Escape, null);
        }
        else
        {
            // Dragging from (10,20) to (50,50) selects a 40 by 30 region, and FakeScreen returns a
            // picture of that size, hence "40x30".
            picker.MouseDown(new Point(10, 20), MouseButton.Left);
            picker.MouseMove(new Point(50, 50));
            picker.MouseUp(new Point(50, 50), MouseButton.Left);
        }
        Settle();

        // The window is restored whether the pick is cancelled or made.
        Assert.Equal(WindowState.Normal, _window.WindowState);
        if (cancel)
            Assert.Null(value.Value);
        else
            Assert.Equal("40x30", value.Value?.ToString());
    }

    [AvaloniaTheory]
    [InlineData(true)]
    [InlineData(false)]
    public void WindowHierarchyHidesUntilDisposedOnlyWithTheFlag(bool flag)
    {
        using var _ = RpaFeatureManagerCollection.Use($$"""{"DisableHidingOfTheWindowOnSnippingTool": {{(flag ? "true" : "false")}}}""");
        Open();

        IDisposable hidden = null;
        // Asking to hide returns an IDisposable, and disposing it should restore the window.
        Editor("Text").ViewModel!.HideWindowInteraction.Handle(Unit.Default).Subscribe(h => hidden = h);
        Settle();

        // With the flag true the window is minimized; with it false the window stays normal.
        Assert.Equal(flag ? WindowState.Minimized : WindowState.Normal, _window.WindowState);
        hidden!.Dispose();
        Assert.Equal(WindowState.Normal, _window.WindowState);
    }

    [AvaloniaTheory]
    [InlineData("(*.txt;*.csv|*.txt;*.csv)", "*.txt;*.csv", "*.txt,*.csv")]
    [InlineData("Text (*.txt)|*.txt", "Text (*.txt)", "*.txt")]
    [InlineData("All files", "All files", "*.*")]
    public void FilterTextGivesFileTypes(string filter, string name, string patterns)
    {
        var type = Assert.Single(FileDialogHelper.ParseFilters(filter));
        Assert.Equal((name, patterns), (type.Name, string.Join(',', type.Patterns!)));
    }

    [AvaloniaFact]
    public void TrainingWizardReadsTheColumnsOfTheFileRelativeToTheProject()
    {
        // An in-memory file system lets the wizard read the CSV without touching disk.
        var files = new System.IO.Abstractions.TestingHelpers.MockFileSystem();
        // A header and one row: 34.5 should read as Numeric, Ann as Text, true as Boolean, and B
        // as Text.
        files.AddFile(Path.Combine(_dir, "data.csv"), new("Age;Name;Married;Segment\n34.5;Ann;true;B\n"));
        var input = new TeachMLInputModel();
        var wizard = new studio::Studio.ViewModels.MLWizard.NewViewModels.TeachMLWizardViewModel(files, input)
        {
            // The script document gives the folder against which the relative "data.csv" is found.
            ScriptDocument = new studio::Studio.ViewModels.ProjectScreen.ScriptDocument(Path.Combine(_dir, "main.pix")),
            TrainingDataFilePath = "data.csv",
            Delimiter = ";",
        };

        wizard.ReadColumns();

        Assert.Equal(';', input.CsvDelimeter);
        Assert.Equal(["Age:Numeric", "Name:Text", "Married:Boolean", "Segment:Text"], input.ColumnData.Select(c => $"{c.ColumnName}:{c.ColumnType}"));
        // Only the last column, Segment, is expected to be the label.
        Assert.Equal("Segment", Assert.Single(input.ColumnData, c => c.IsLabel).ColumnName);
        Assert.All(input.ColumnData, c => Assert.True(c.IsUsed));
    }

    private sealed class FakeScreen : IVirtualScreen
    {
        /// <summary>
        /// Returns an all-zero picture sized to the requested area, at 4 bytes per pixel. The area
        /// must be given.
        /// </summary>
        public Picture GetScreenshot(System.Drawing.Rectangle? area) =>
            new(area!.Value.Width, area.Value.Height, new byte[area.Value.Width * area.Value.Height * 4]);
    }

    /// <summary>
    /// Records whether the main window was visible at the moment selection was asked for, then
    /// returns or throws as the test's delegate does.
    /// </summary>
    private sealed class FakeSelector(Func<XPathSettings> select) : IElementSelectorProvider
    {
        public Window Window { get; set; }
        /// <summary>
        /// Starts true, so the assert that it is false fails if selection is never called.
        /// </summary>
        public bool WindowVisibleWhileSelecting { get; private set; } = true;
        public bool IgnoreSelection { get; set; }

        public Task<XPathSettings> SelectElementAsync(ElementSelectorOptions options)
        {
            WindowVisibleWhileSelecting = Window.IsVisible;
            return Task.FromResult(select());
        }
    }

    /// <summary>A picker that gives the path (null: cancelled) and keeps the filters it was asked with.</summary>
    private sealed class FakeStorage(string path)
    {
        public IReadOnlyList<FilePickerFileType> Filters { get; private set; }

        /// <summary>
        /// The file and folder picker calls return the pick, and every other member returns null.
        /// Each call passes its arguments to the recorder, which keeps the filters from any
        /// FilePickerOpenOptions and otherwise leaves them as they were.
        /// </summary>
        public IStorageProvider Provider() => Proxy<IStorageProvider>.Create(m => m.Name switch
        {
            nameof(IStorageProvider.OpenFilePickerAsync) => Picked<IStorageFile>(),
            nameof(IStorageProvider.OpenFolderPickerAsync) => Picked<IStorageFolder>(),
            _ => null,
        }, args => Filters = args.FirstOrDefault() is FilePickerOpenOptions options ? options.FileTypeFilter : Filters);

        /// <summary>
        /// An empty list reads as a cancel. The single item answers its Path getter with the path
        /// as a URI, and every other member with null.
        /// </summary>
        private Task<IReadOnlyList<T>> Picked<T>() where T : class, IStorageItem =>
            Task.FromResult<IReadOnlyList<T>>(path is null ? [] : [Proxy<T>.Create(m => m.Name == "get_Path" ? new Uri(path) : null)]);
    }

    /// <summary>
    /// DispatchProxy sends every call on the interface T through Invoke, which answers with the
    /// result delegate.
    /// </summary>
    public class Proxy<T> : DispatchProxy where T : class
    {
        private Func<MethodInfo, object> _result;
        private Action<object[]> _seen;

        public static T Create(Func<MethodInfo, object> result, Action<object[]> seen = null)
        {
            // The created object is typed as T, so it is cast through object to reach the proxy's
            // fields.
            var proxy = DispatchProxy.Create<T, Proxy<T>>();
            ((Proxy<T>)(object)proxy)._result = result;
            ((Proxy<T>)(object)proxy)._seen = seen;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            // Arguments are recorded before the result is computed, for every member, property
            // getters included.
            _seen?.Invoke(args!);
            return _result(method!);
        }
    }
}
