using System.Collections.Generic;

namespace VALVINOR.Collections;

/// <summary>
/// Снимок значений переменных контекста, по их именам.
/// </summary>
public interface IContextSnapshot : IReadOnlyDictionary<string, object>
{
    /// <summary>
    /// Добавляет значение переменной.
    /// </summary>
    void Add(string variableName, object variableValue);
}
