using System.Collections.Concurrent;
using VALVINOR.Collections;

namespace VALVINOR.Engine;

/// <summary>
/// Extension methods on <see cref="IEnumerable{T}"/>.
/// </summary>
public static class ContextExtensions
{
    /// <summary>
    /// Materialises an <see cref="IEnumerable{ContextVariable}"/> into a
    /// <see cref="ContextSnapshot"/>.
    /// </summary>
    public static ContextSnapshot ToSnapshot(this IEnumerable<ContextVariable> context)
    {
        // When the count can't be had without enumerating, count stays 0. It only sizes the
        // snapshot, and every variable is still added.
        context.TryGetNonEnumeratedCount(out int count);
        var snapshot = new ContextSnapshot(count);
        foreach (var variable in context)
            snapshot.Add(variable.Name, variable.Value);
        return snapshot;
    }
}
