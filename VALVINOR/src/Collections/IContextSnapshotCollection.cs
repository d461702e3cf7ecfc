using System.Collections.Generic;

namespace VALVINOR.Collections;

/// <summary>
/// Снимки контекста по ID шагов.
/// </summary>
public interface IContextSnapshotCollection : IReadOnlyDictionary<string, IContextSnapshot>
{
    /// <summary>
    /// Снимок по порядковому номеру.
    /// </summary>
    IContextSnapshot this[int index] { get; }

    /// <summary>
    /// Добавляет снимок шага.
    /// </summary>
    void Add(string stepId, IContextSnapshot snapshot);
}
