using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text.Json;

namespace Evvivio.Common.FeatureFlags;

public static class FeatureJsonExtensions
{
    /// <summary>
    /// true or false give the flag; a target framework name (".NETCoreApp,Version=v10.0" or "net10.0"),
    /// or an array of them, turns the flag on when the launched assembly targets one of them.
    /// </summary>
    public static bool IsFeatureEnabled(this JsonElement value, Assembly launchedAssembly)
    {
        switch (value.ValueKind)
        {
            case JsonValueKind.True:
                return true;
            case JsonValueKind.String:
                return IsTargetFramework(value.GetString(), launchedAssembly);
            case JsonValueKind.Array:
                return value.EnumerateArray().Any(v => v.ValueKind == JsonValueKind.String && IsTargetFramework(v.GetString(), launchedAssembly));
            default:
                return false;
        }
    }

    private static bool IsTargetFramework(string name, Assembly assembly)
    {
        var frameworkName = assembly?.GetCustomAttribute<TargetFrameworkAttribute>()?.FrameworkName;
        if (string.IsNullOrWhiteSpace(name) || frameworkName is null)
            return false;
        if (string.Equals(name, frameworkName, StringComparison.OrdinalIgnoreCase))
            return true;
        // The programs target .NET: "net10.0" is the short name of ".NETCoreApp,Version=v10.0"
        var framework = new FrameworkName(frameworkName);
        return framework.Identifier == ".NETCoreApp"
            && string.Equals(name, $"net{framework.Version.Major}.{framework.Version.Minor}", StringComparison.OrdinalIgnoreCase);
    }
}
