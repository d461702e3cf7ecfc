/*
 * Stores one context snapshot per step ID in a dictionary that compares keys ordinally and
 * ignoring case, and trims IDs on add and lookup, so " Step1 " and "step1" reach the same entry.
 * Positional indexing walks Values, so the order follows the dictionary's enumeration.
 */
using VALVINOR.Collections;
using System.Collections;
using System.Collections.Generic; // Used for Generic Dictionary
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace VALVINOR.Collections;

/// <inheritdoc/>
[DataContract]
[KnownType(typeof(ContextSnapshot))]
public sealed partial class ContextSnapshotCollection : IContextSnapshotCollection
{
    [DataMember]
    private Dictionary<string, IContextSnapshot> _dictionary = new(_defaultKeyComparer);
    private static readonly IEqualityComparer<string> _defaultKeyComparer = StringComparer.OrdinalIgnoreCase;

    /// <inheritdoc/>
    public IContextSnapshot this[string stepId]
    {
        get
        {
            // Null, empty and whitespace-only IDs are rejected first, so Trim never runs on null.
            if (string.IsNullOrWhiteSpace(stepId))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(stepId));
            }
            // The key is trimmed to match how Add stored it. A missing ID makes the dictionary
            // throw KeyNotFoundException.
            return _dictionary[stepId.Trim()];
        }
    }

    /// <inheritdoc/>
    public IContextSnapshot this[int index]
        => Values.ElementAt(index);

    /// <inheritdoc/>
    public IEnumerable<string> Keys => _dictionary.Keys;

    /// <inheritdoc/>
    public IEnumerable<IContextSnapshot> Values => _dictionary.Values;

    /// <inheritdoc/>
    public int Count => _dictionary.Count;

    /// <inheritdoc/>
    public void Add(string stepId, IContextSnapshot snapshot)
    {
        // This check runs before trimming, so no entry can end up with an empty key.
        if (string.IsNullOrWhiteSpace(stepId))
        {
            throw new ArgumentException("Value cannot be null or whitespace.", nameof(stepId));
        }
        ArgumentNullException.ThrowIfNull(snapshot, nameof(snapshot));

        // Duplicates are judged after trimming and ignoring case. For example, adding "A" and then
        // " a " makes Dictionary.Add throw ArgumentException.
        _dictionary.Add(stepId.Trim(), snapshot);
    }

    /// <inheritdoc/>
    public bool ContainsKey(string key)
        => _dictionary.ContainsKey(key?.Trim());

    /// <inheritdoc/>
    public bool TryGetValue(string key, [MaybeNullWhen(false)] out IContextSnapshot value)
        => _dictionary.TryGetValue(key?.Trim(), out value);

    /// <inheritdoc/>
    public IEnumerator<KeyValuePair<string, IContextSnapshot>> GetEnumerator()
        => _dictionary.GetEnumerator();

    // Метод явной реализации для неуниверсального IEnumerable
    IEnumerator IEnumerable.GetEnumerator()
        => GetEnumerator();
}
