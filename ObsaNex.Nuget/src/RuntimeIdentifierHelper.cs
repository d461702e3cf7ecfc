using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using NuGet.RuntimeModel;

namespace ObsaNex.Nuget;

/// <summary>
/// Represents a helper that orders runtime identifiers by the fallbacks of the current platform.
/// </summary>
public sealed class RuntimeIdentifierHelper : IRuntimeIdentifierHelper
{
    /// <summary>
    /// The runtime identifier graph of Microsoft.NETCore.Platforms (runtime.json), embedded in this assembly.
    /// </summary>
    private static readonly Lazy<RuntimeGraph> _defaultRuntimeGraph = new(ReadEmbeddedRuntimeGraph);
    private readonly string _runtimeIdentifier;
    private readonly RuntimeGraph _runtimeGraph;

    /// <summary>
    /// Initializes a new instance of the <see cref="RuntimeIdentifierHelper"/> class for the runtime identifier of this process.
    /// </summary>
    public RuntimeIdentifierHelper()
        : this(RuntimeInformation.RuntimeIdentifier)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RuntimeIdentifierHelper"/> class.
    /// </summary>
    /// <param name="runtimeIdentifier">The runtime identifier of the current platform.</param>
    /// <param name="runtimeGraph">The runtime identifier graph; the embedded one when <see langword="null"/>.</param>
    public RuntimeIdentifierHelper(string runtimeIdentifier, RuntimeGraph runtimeGraph = null)
    {
        ArgumentException.ThrowIfNullOrEmpty(runtimeIdentifier);

        _runtimeIdentifier = runtimeIdentifier;
        _runtimeGraph = runtimeGraph ?? _defaultRuntimeGraph.Value;
    }

    /// <summary>
    /// Gets the runtime identifier, among those given, nearest to the current one.
    /// </summary>
    /// <param name="runtimeIdentifiers">The runtime identifiers to choose from.</param>
    /// <returns>The nearest compatible runtime identifier as given; <see langword="null"/> if none is compatible.</returns>
    public string? GetNearest(IEnumerable<string> runtimeIdentifiers)
    {
        ArgumentNullException.ThrowIfNull(runtimeIdentifiers);

        // Runtime identifiers are matched ignoring case, but the given casing is returned.
        Dictionary<string, string> candidates = new(StringComparer.OrdinalIgnoreCase);

        foreach (string runtimeIdentifier in runtimeIdentifiers)
        {
            if (!string.IsNullOrEmpty(runtimeIdentifier))
            {
                candidates.TryAdd(runtimeIdentifier, runtimeIdentifier);
            }
        }

        foreach (string fallback in GetFallbacks(_runtimeIdentifier))
        {
            if (candidates.TryGetValue(fallback, out string candidate))
            {
                return candidate;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the runtime identifier and its fallbacks, nearest first.
    /// </summary>
    /// <param name="runtimeIdentifier">The runtime identifier.</param>
    /// <returns>Enumeration of the runtime identifier and its fallbacks.</returns>
    private IEnumerable<string> GetFallbacks(string runtimeIdentifier)
    {
        if (_runtimeGraph.Runtimes.ContainsKey(runtimeIdentifier))
        {
            return _runtimeGraph.ExpandRuntime(runtimeIdentifier);
        }

        // Not in the graph: the chain is computed from the identifier. The version is dropped first
        // ("ubuntu.26.04-x64" to "ubuntu-x64"), then the architecture ("foo-x64" to "foo"), then "any".
        int architectureIndex = runtimeIdentifier.LastIndexOf('-');
        string system = architectureIndex > 0 ? runtimeIdentifier[..architectureIndex] : runtimeIdentifier;
        string architecture = architectureIndex > 0 ? runtimeIdentifier[architectureIndex..] : string.Empty;
        int versionIndex = system.IndexOf('.');

        string next = versionIndex > 0 ? system[..versionIndex] + architecture
            : architecture.Length > 0 ? system
            : runtimeIdentifier != "any" ? "any"
            : null;

        return next is null ? [runtimeIdentifier] : [runtimeIdentifier, .. GetFallbacks(next)];
    }

    /// <summary>
    /// Reads the runtime identifier graph embedded in this assembly.
    /// </summary>
    /// <returns>The runtime identifier graph.</returns>
    private static RuntimeGraph ReadEmbeddedRuntimeGraph()
    {
        using Stream stream = typeof(RuntimeIdentifierHelper).Assembly.GetManifestResourceStream(RuntimeGraph.RuntimeGraphFileName)
            ?? throw new InvalidOperationException($"Resource {RuntimeGraph.RuntimeGraphFileName} is missing.");

        return JsonRuntimeFormat.ReadRuntimeGraph(stream);
    }
}
