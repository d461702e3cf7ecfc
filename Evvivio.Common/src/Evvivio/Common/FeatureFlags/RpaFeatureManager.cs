using System;
using System.IO;
using System.Reflection;

namespace Evvivio.Common.FeatureFlags;

/// <summary>
/// The feature manager of this process: flags are read once from appsettings.json beside the program.
/// </summary>
public static class RpaFeatureManager
{
    private static readonly Lazy<IFeatureManager<Features>> _default = new(() =>
    {
        var manager = new FeatureManager<Features>(
            [Path.Combine(AppContext.BaseDirectory, "appsettings.json")],
            launchedAssembly: Assembly.GetEntryAssembly() ?? typeof(RpaFeatureManager).Assembly);
        manager.LoadFlags();
        return manager;
    });

    public static IFeatureManager<Features> Default => _default.Value;

    public static bool IsEnabled(Features feature) => Default.IsEnabled(feature);
}
