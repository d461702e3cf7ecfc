using Splat;
using System;

namespace Evvivio.Common.Extensions;

public static class DependencyResolverExtensions
{
    /// <summary>
    /// The registered service, or an exception naming the type when none is registered.
    /// </summary>
    public static T GetRequiredService<T>(this IReadonlyDependencyResolver resolver, string? contract = null)
        => resolver.GetService<T>(contract) ?? throw new InvalidOperationException($"No service of type {typeof(T).FullName} is registered.");
}
