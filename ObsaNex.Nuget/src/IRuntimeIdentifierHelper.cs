using System.Collections.Generic;

namespace ObsaNex.Nuget;

/// <summary>
/// Represents a helper for runtime identifiers (RIDs).
/// </summary>
public interface IRuntimeIdentifierHelper
{
    /// <summary>
    /// Gets the runtime identifier, among those given, nearest to the one this process runs on.
    /// </summary>
    /// <param name="runtimeIdentifiers">The runtime identifiers to choose from.</param>
    /// <returns>The nearest compatible runtime identifier as given; <see langword="null"/> if none is compatible.</returns>
    string? GetNearest(IEnumerable<string> runtimeIdentifiers);
}
