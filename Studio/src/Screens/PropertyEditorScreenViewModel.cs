using BR.XPath;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen;
using VALVINOR.Logic;

namespace Studio.Screens;

/// <summary>
/// Edits one property value: its expression, or, for an element, the XPath settings that find it.
/// </summary>
public class PropertyEditorScreenViewModel : ReactiveObject
{
    private PropertyEditorScreenViewModel(StepPropertyValue stepPropertyValue, AbstractStep? step, ScriptDocument? scriptDocument, ContextManager? contextManager)
    {
        StepPropertyValue = stepPropertyValue;
        Step = step;
        ScriptDocument = scriptDocument;
        ContextManager = contextManager;
    }

    public StepPropertyValue StepPropertyValue { get; }

    public AbstractStep? Step { get; }

    public ScriptDocument? ScriptDocument { get; }

    public ContextManager? ContextManager { get; }

    /// <summary>
    /// The element's settings when the value is an element; null for an expression.
    /// </summary>
    public XPathSettings? XPathSettings => StepPropertyValue.XPathSettings;

    public bool IsXPathEditor => XPathSettings is not null;

    public string? Expression
    {
        get => StepPropertyValue.Expression;
        set
        {
            if (StepPropertyValue.Expression == value)
                return;
            StepPropertyValue.Expression = value;
            this.RaisePropertyChanged();
        }
    }

    public static PropertyEditorScreenViewModel CreateExpressionOrXPathEditor(StepPropertyValue stepPropertyValue, AbstractStep? step, ScriptDocument? scriptDocument, ContextManager? contextManager)
        => new(stepPropertyValue, step, scriptDocument, contextManager);
}
