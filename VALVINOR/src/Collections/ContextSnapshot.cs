using System.Collections;
using System.Runtime.Serialization;

namespace VALVINOR.Collections;

/// <inheritdoc/>
[DataContract]
public sealed class ContextSnapshot : IContextSnapshot
{
    /// <summary>
    /// Serialized as is; keys are variable names.
    /// </summary>
    [DataMember] private readonly Dictionary<string, object> _dictionary;
    /// <summary>
    /// Names are case-sensitive: "Total" and "total" are two variables.
    /// </summary>
    private static readonly IEqualityComparer<string> _defaultKeyComparer = StringComparer.Ordinal;

    /// <summary>
    /// Создает экземпляр класса <see cref="ContextSnapshot"/>.
    /// </summary>
    public ContextSnapshot()
        : this(0)
    { }

    /// <summary>
    /// Создает экземпляр класса <see cref="ContextSnapshot"/> с заданной начальной емкостью.
    /// </summary>
    /// <param name="capacity">Начальная емкость коллекции.</param>
    public ContextSnapshot(int capacity)
    {
        // A negative capacity throws ArgumentOutOfRangeException.
        _dictionary = new Dictionary<string, object>(capacity, _defaultKeyComparer);
    }

    /// <inheritdoc/>
    public object this[string variableName] => _dictionary[variableName];

    /// <inheritdoc/>
    public int Count => _dictionary.Count;

    /// <inheritdoc/>
    public IEnumerable<string> Keys => _dictionary.Keys;

    /// <inheritdoc/>
    public IEnumerable<object> Values => _dictionary.Values;

    /// <inheritdoc/>
    public void Add(string variableName, object variableValue)
    {
        // Null or empty names are rejected; whitespace-only names are accepted as they are.
        ArgumentException.ThrowIfNullOrEmpty(variableName, nameof(variableName));
        // Adding a name that is already present throws ArgumentException.
        _dictionary.Add(variableName, variableValue);
    }

    /// <inheritdoc/>
    public bool ContainsKey(string key)
        => _dictionary.ContainsKey(key);

    /// <inheritdoc/>
    public bool TryGetValue(string key, out object? value)
        => _dictionary.TryGetValue(key, out value);

    /// <inheritdoc/>
    public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        => _dictionary.GetEnumerator();

    // Метод явной реализации для неуниверсального IEnumerable
    IEnumerator IEnumerable.GetEnumerator()
        => GetEnumerator();
}
