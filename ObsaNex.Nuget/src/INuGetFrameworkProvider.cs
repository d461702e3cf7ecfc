using NuGet.Frameworks;

namespace ObsaNex.Nuget;

/// <summary>
/// Represents a provider of the target framework.
/// </summary>
public interface INuGetFrameworkProvider
{
    /// <summary>
    /// Gets the framework that this process runs on.
    /// </summary>
    NuGetFramework CurrentFramework { get; }
}
