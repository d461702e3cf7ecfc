/*
 * Turns a list of named expressions into a dictionary in two steps. Compile evaluates each
 * argument's expression through the caller's function and keeps the results in argument order.
 * Build then pairs the i-th argument name with the i-th result. Compile must run again whenever
 * ArgumentsToCompile changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization.Json;

namespace VALVINOR.Collections;

using Core;

/// <summary>
/// Параметры словаря, преобразуемые в словарь.
/// </summary>
public class DictionarySettings : ICompilableType<Dictionary<string, object?>>
{
    private readonly List<object?> _compiledExpressions;

    /// <summary>
    /// Создает экземпляр класса <see cref="DictionarySettings"/>.
    /// </summary>
    public DictionarySettings()
    {
        _compiledExpressions = new List<object?>();
        ArgumentsToCompile = new ExpressionArguments();
    }

    /// <summary>
    /// Аргументы к компиляции.
    /// </summary>
    public ExpressionArguments ArgumentsToCompile { get; set; }

    /// <inheritdoc/>
    public void Compile(Func<string, object?>? compileFunc)
    {
        if (compileFunc == null)
            throw new ArgumentNullException(nameof(compileFunc));

        // Clearing stops a repeated Compile from appending a second set of results.
        _compiledExpressions.Clear();

        foreach (var argument in ArgumentsToCompile)
        {
            _compiledExpressions.Add(compileFunc(argument.Expression));
        }
    }

    /// <inheritdoc/>
    public Dictionary<string, object?> Build()
    {
        // This check catches Build being called before Compile, or after arguments were added or
        // removed. For example, three arguments with two results throws.
        if (_compiledExpressions.Count != ArgumentsToCompile.Count)
            throw new InvalidOperationException("Количество ключей и скомпилированных объектов должно совпадать.");

        var result = new Dictionary<string, object?>(ArgumentsToCompile.Count);
        for (var i = 0; i < ArgumentsToCompile.Count; i++)
        {
            // Duplicate argument names make Add throw ArgumentException.
            result.Add(ArgumentsToCompile[i].ArgumentName, _compiledExpressions[i]);
        }
        return result;
    }
}
