namespace VALVINOR.Logic.Steps.Events;

/// <summary>
/// Изменение свойства с его старым и новым значением.
/// </summary>
public class StepPropertyChangedInfo
{
    /// <summary>
    /// Required, so every change names its property; the value and expression pairs may stay null.
    /// </summary>
    public required StepPropertyValue StepPropertyValue { get; set; }
    public object? OldValue { get; set; }
    public object? NewValue { get; set; }
    public string? OldExpression { get; set; }
    public string? NewExpression { get; set; }
}
