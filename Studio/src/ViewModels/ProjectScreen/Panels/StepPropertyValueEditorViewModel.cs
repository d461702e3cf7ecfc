using Activities.ML.Models;
using BR.Master.FormModels;
using BR.XPath;
using Evvivio.Common;
using Images.Core;
using ReactiveUI;
using Studio.Interactions;
using Studio.Localization;
using Studio.Models;
using Studio.Selectors;
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using VALVINOR.Collections;
using VALVINOR.Core;
using VALVINOR.Engine;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen.Panels;

/// <summary>
/// The kinds of editor a step property gets, chosen by the property's type.
/// </summary>
public enum StepPropertyEditorKind
{
    Expression,
    Dialog,
    File,
    Directory,
    HotKey,
    Element,
    ScreenRegion,
}

/// <summary>
/// The input of the element selector interaction: the provider that picks the element.
/// </summary>
public record ElementSelectorRequest(IElementSelectorProvider Provider);

/// <summary>
/// Edits one property value of a step: its expression inline, or through the interaction that
/// the kind of the property asks for.
/// </summary>
public class StepPropertyValueEditorViewModel : ReactiveObject
{
    private string? _text;

    public StepPropertyValueEditorViewModel(StepPropertyValue stepPropertyValue, AbstractStep? step, ScriptDocument? scriptDocument, IElementSelectorProvider? elementSelectorProvider = null)
    {
        StepPropertyValue = stepPropertyValue;
        Step = step;
        ScriptDocument = scriptDocument;
        ElementSelectorProvider = elementSelectorProvider;
        Kind = KindOf(stepPropertyValue.Property);
        _text = DisplayText(stepPropertyValue);

        EditCommand = ReactiveCommand.CreateFromTask(EditAsync);
        SelectElementCommand = ReactiveCommand.CreateFromTask(SelectElementAsync);
        // What fails in an editor (no screen or selector here, say) is shown, and the editor stays usable.
        EditCommand.ThrownExceptions.Merge(SelectElementCommand.ThrownExceptions)
            .SelectMany(ex => MessageInteractions.Error.Handle(ex))
            .Subscribe();
        this.WhenAnyValue(x => x.Text)
            .Skip(1)
            .Where(text => text != DisplayText(StepPropertyValue))
            .Subscribe(text => StepPropertyValue.Expression = text);
    }

    public StepPropertyValue StepPropertyValue { get; }

    public AbstractStep? Step { get; }

    public ScriptDocument? ScriptDocument { get; }

    public Context? ScriptContext => ScriptDocument?.ContextManager.Context;

    public IElementSelectorProvider? ElementSelectorProvider { get; }

    public StepPropertyEditorKind Kind { get; }

    public string Name => StepPropertyValue.Property?.ScreenName ?? StepPropertyValue.PropertyName;

    /// <summary>
    /// The expression of the value, or the value's text when there is no expression. Typing here
    /// sets the expression.
    /// </summary>
    public string? Text
    {
        get => _text;
        set => this.RaiseAndSetIfChanged(ref _text, value);
    }

    /// <summary>
    /// True for the kinds whose value is typed as an expression.
    /// </summary>
    public bool IsTextEditable => Kind is StepPropertyEditorKind.Expression or StepPropertyEditorKind.File or StepPropertyEditorKind.Directory;

    public ReactiveCommand<Unit, Unit> EditCommand { get; }

    /// <summary>
    /// Picks the element again; Edit opens the XPath settings of the one picked.
    /// </summary>
    public ReactiveCommand<Unit, Unit> SelectElementCommand { get; }

    public bool IsElement => Kind == StepPropertyEditorKind.Element;

    public Interaction<StepPropertyValueEditorViewModel, Unit> ShowEditorDialog { get; } = new();

    public Interaction<ElementSelectorRequest, XPathSettings?> ShowVisualElementSelector { get; } = new();

    public Interaction<Exception, Unit> ShowElementSelectorError { get; } = new();

    public Interaction<Unit, Picture?> ShowScreenRegionSelector { get; } = new();

    public Interaction<Unit, FileInfo?> ShowFileDialog { get; } = new();

    public Interaction<Unit, DirectoryInfo?> ShowDirectoryDialog { get; } = new();

    public Interaction<Unit, HotkeyArguments?> ShowHotKeyReader { get; } = new();

    public Interaction<Unit, IDisposable> HideWindowInteraction { get; } = new();

    /// <summary>
    /// The editor that a property of this type gets.
    /// </summary>
    public static StepPropertyEditorKind KindOf(Property? property)
    {
        if (property is null)
            return StepPropertyEditorKind.Expression;
        var type = property.Type;
        if (type == typeof(ExpressionArguments) || type == typeof(FormFieldModel) || type == typeof(DictionarySettings) || type == typeof(TeachMLInputModel))
            return StepPropertyEditorKind.Dialog;
        if (property.FilePathChooserFileExtensions.Length > 0)
            return StepPropertyEditorKind.File;
        if (type == typeof(DirectoryPath))
            return StepPropertyEditorKind.Directory;
        if (type == typeof(HotkeyArguments))
            return StepPropertyEditorKind.HotKey;
        if (type == typeof(XPathSettings))
            return StepPropertyEditorKind.Element;
        if (type == typeof(Picture))
            return StepPropertyEditorKind.ScreenRegion;
        return StepPropertyEditorKind.Expression;
    }

    /// <summary>
    /// A path as the expression of a verbatim string, e.g. @"C:\a.txt".
    /// </summary>
    public static string ToPathExpression(string path) => $"@\"{path}\"";

    /// <summary>
    /// Reads the value back after a dialog has changed it in place.
    /// </summary>
    public void Refresh() => Text = DisplayText(StepPropertyValue);

    /// <summary>
    /// Each interaction's answer is taken back on the main thread: a handler may finish elsewhere,
    /// and the value is shown by the view.
    /// </summary>
    private async Task EditAsync()
    {
        switch (Kind)
        {
            case StepPropertyEditorKind.File:
                var file = await ShowFileDialog.Handle(Unit.Default).ObserveOn(RxApp.MainThreadScheduler);
                if (file is not null)
                    SetExpression(ToPathExpression(file.FullName));
                break;
            case StepPropertyEditorKind.Directory:
                var directory = await ShowDirectoryDialog.Handle(Unit.Default).ObserveOn(RxApp.MainThreadScheduler);
                if (directory is not null)
                    SetExpression(ToPathExpression(directory.FullName));
                break;
            case StepPropertyEditorKind.HotKey:
                var hotkey = await ShowHotKeyReader.Handle(Unit.Default).ObserveOn(RxApp.MainThreadScheduler);
                if (hotkey is not null)
                    SetValue(hotkey);
                break;
            case StepPropertyEditorKind.Element when StepPropertyValue.XPathSettings is null:
                await SelectElementAsync();
                break;
            case StepPropertyEditorKind.ScreenRegion:
                using (await HideWindowInteraction.Handle(Unit.Default).ObserveOn(RxApp.MainThreadScheduler))
                {
                    var picture = await ShowScreenRegionSelector.Handle(Unit.Default).ObserveOn(RxApp.MainThreadScheduler);
                    if (picture is not null)
                        SetValue(picture);
                }
                break;
            default:
                await ShowEditorDialog.Handle(this).ObserveOn(RxApp.MainThreadScheduler);
                break;
        }
    }

    private async Task SelectElementAsync()
    {
        if (ElementSelectorProvider is null)
            throw new InvalidOperationException(UIElements.ElementSelector_NotAvailable);

        try
        {
            var settings = await ShowVisualElementSelector.Handle(new ElementSelectorRequest(ElementSelectorProvider)).ObserveOn(RxApp.MainThreadScheduler);
            if (settings is not null)
            {
                StepPropertyValue.Expression = null;
                StepPropertyValue.XPathSettings = settings;
                Refresh();
            }
        }
        catch (UnhandledInteractionException<ElementSelectorRequest, XPathSettings?> ex)
        {
            // The selector failed and has shown its error without an output.
            await ShowElementSelectorError.Handle(ex).ObserveOn(RxApp.MainThreadScheduler);
        }
    }

    private void SetExpression(string expression)
    {
        StepPropertyValue.Expression = expression;
        Refresh();
    }

    private void SetValue(object value)
    {
        StepPropertyValue.Expression = null;
        StepPropertyValue.Value = value;
        Refresh();
    }

    private static string? DisplayText(StepPropertyValue value) => value.Expression ?? value.XPathSettings?.XPath ?? value.Value?.ToString();
}
