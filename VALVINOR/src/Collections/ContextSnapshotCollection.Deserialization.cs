using System.Runtime.Serialization;

namespace VALVINOR.Collections;

public sealed partial class ContextSnapshotCollection
{
    /// <summary>
    /// Deserialization builds the dictionary with the default, case-sensitive comparer; the step IDs
    /// are put back under the case-insensitive one.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        if (!ReferenceEquals(_dictionary.Comparer, _defaultKeyComparer))
            _dictionary = new Dictionary<string, IContextSnapshot>(_dictionary, _defaultKeyComparer);
    }
}
