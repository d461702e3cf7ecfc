using System;
using NuGet.Frameworks;

namespace ObsaNex.Nuget;

/// <summary>
/// Represents a provider of the framework that this process runs on.
/// </summary>
public sealed class NuGetFrameworkProvider : INuGetFrameworkProvider
{
    /// <summary>
    /// Gets the framework of the running runtime, e.g. net10.0 on .NET 10.
    /// </summary>
    public NuGetFramework CurrentFramework { get; } = new(FrameworkConstants.FrameworkIdentifiers.NetCoreApp, new Version(Environment.Version.Major, Environment.Version.Minor));
}
