/*
 * Wraps one XPath attribute for editing and passes writes straight through to the model. While the
 * view model is activated, four helpers mirror the model's Name, Value, IsEnabled and
 * IsCSharpExpression so changes raise notifications here. Before activation, or if no helpers
 * exist, the getters read the model directly. Choosing a script variable turns the value into a C#
 * expression naming that variable, and the edit command clears that choice.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using BR.XPath;
using EVVIVIO.Recorder.Options;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace EVVIVIO.Recorder.Mvvm.ViewModels;

public sealed class XPathAttributeViewModel : ActivatableViewModel
{
    private readonly XPathAttribute _attribute;
    private readonly IRecorderApplicationOptions _applicationOptions;

    /// <summary>
    /// One shared no-op action backs both commands, which only serve as signals.
    /// </summary>
    private static readonly Action _doNothing = () => { };
    /// <summary>
    /// Unlike the four helpers below, this one is built in the constructor and does not depend on
    /// activation.
    /// </summary>
    private readonly ObservableAsPropertyHelper<bool> _isEditingValue;
    /// <summary>
    /// These stay null until the first activation, which is why every getter falls back to the
    /// model.
    /// </summary>
    private ObservableAsPropertyHelper<string>? _attributeName;
    private ObservableAsPropertyHelper<string>? _attributeValue;
    private ObservableAsPropertyHelper<bool>? _attributeEnabled;
    private ObservableAsPropertyHelper<bool>? _attributeValueIsExpression;

    /// <summary>
    /// Основной конструктор
    /// </summary>
    /// <param name="attribute"></param>
    public XPathAttributeViewModel(XPathAttribute attribute, IRecorderApplicationOptions applicationOptions)
    {
        _attribute = attribute;
        _applicationOptions = applicationOptions;

        EditAttributeValueCommand = ReactiveCommand.Create(_doNothing);
        AcceptAttributeValueChangeCommand = ReactiveCommand.Create(_doNothing);
        // The edit command switches editing on and the accept command switches it off, starting
        // from false. Because subscription is deferred, the merge is only hooked up when
        // IsEditingValue is first read.
        _isEditingValue = Observable.Merge(
            EditAttributeValueCommand.Select(_ => true),
            AcceptAttributeValueChangeCommand.Select(_ => false))
            .StartWith(false)
            .ToProperty(this, x => x.IsEditingValue, deferSubscription: true);

        // WhereNotNull ignores clearing the selection, so only a real choice writes the model. The
        // expression flag is set first, then the variable name becomes the value.
        this.WhenAnyValue(x => x.SelectedVariableName)
            .WhereNotNull()
            .Do(variableName =>
            {
                IsCSharpExpression = true;
                Value = variableName;
            }).Subscribe();

        // Entering edit mode drops the selected variable and returns the value to plain text; the
        // null selection is filtered out above, so Value is left as it is.
        this.EditAttributeValueCommand.Do(_ =>
        {
            SelectedVariableName = null;
            IsCSharpExpression = false;
        }).Subscribe();

        // Each helper starts from the model's current value and subscribes at once because
        // subscription is not deferred.
        this.WhenActivated(d =>
        {
            _attribute.WhenAnyValue(x => x.Name)
                .ToProperty(this, x => x.Name, out _attributeName, () => _attribute.Name, false)
                .DisposeWith(d);

            _attribute.WhenAnyValue(x => x.Value)
                .ToProperty(this, x => x.Value, out _attributeValue, () => _attribute.Value, false)
                .DisposeWith(d);

            _attribute.WhenAnyValue(x => x.IsEnabled)
                .ToProperty(this, x => x.IsEnabled, out _attributeEnabled, () => _attribute.IsEnabled, false)
                .DisposeWith(d);

            _attribute.WhenAnyValue(x => x.IsCSharpExpression)
                .ToProperty(this, x => x.IsCSharpExpression, out _attributeValueIsExpression, () => _attribute.IsCSharpExpression, false)
                .DisposeWith(d);
        });
    }

    /// <summary>
    /// Наименование атрибута
    /// </summary>
    public string Name => _attributeName?.Value ?? _attribute.Name;

    /// <summary>
    /// Значение атрибута
    /// </summary>
    public string Value
    {
        get => _attributeValue?.Value ?? _attribute.Value;

        // The write goes to the model only, and the view sees it through the helper's notification
        // while activated.
        set => _attribute.Value = value;
    }

    /// <summary>
    /// Признак включения атрибута
    /// </summary>
    public bool IsEnabled
    {
        get => _attributeEnabled?.Value ?? _attribute.IsEnabled;
        set => _attribute.IsEnabled = value;
    }

    /// <summary>
    /// Значение атрибута является выражением C#
    /// </summary>
    public bool IsCSharpExpression
    {
        get => _attributeValueIsExpression?.Value ?? _attribute.IsCSharpExpression;
        set => _attribute.IsCSharpExpression = value;
    }

    /// <summary>
    /// Режим редактирования значения атрибута
    /// </summary>
    public bool IsEditingValue => _isEditingValue.Value;

    /// <summary>
    /// Выбранное имя переменной
    /// </summary>
    [Reactive]
    public string? SelectedVariableName { get; set; }

    /// <summary>
    /// Список имен переменных, доступных для привязки
    /// </summary>
    public IReadOnlyList<string> ScriptVariableNames
        => _applicationOptions.ScriptVariableNames;

    /// <summary>
    /// Команда для редактирования атрибута
    /// </summary>
    public ReactiveCommand<Unit, Unit> EditAttributeValueCommand { get; }


    /// <summary>
    /// Executing it ends edit mode through the merged stream that backs IsEditingValue.
    /// </summary>
    public ReactiveCommand<Unit, Unit> AcceptAttributeValueChangeCommand { get; }
}
