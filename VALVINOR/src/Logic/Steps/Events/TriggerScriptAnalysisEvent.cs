namespace VALVINOR.Logic.Steps.Events;

/// <summary>
/// Вызвать анализ скрипта.
/// </summary>
public record TriggerScriptAnalysisEvent;
