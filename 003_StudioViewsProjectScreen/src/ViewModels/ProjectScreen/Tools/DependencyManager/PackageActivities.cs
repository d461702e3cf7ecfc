using System;
using System.Reflection;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager;

/// <summary>
/// Makes the activity types of the project's installed packages known to the engine: ActivityManager
/// looks through every assembly loaded, so loading the packages' assemblies is enough.
/// </summary>
public static class PackageActivities
{
    public static void Load(ProjectPackages packages)
    {
        foreach (var path in packages.GetLibAssemblies())
        {
            try
            {
                Assembly.LoadFrom(path);
            }
            catch (Exception)
            {
                // An assembly that can't be loaded brings no activities.
            }
        }
    }
}
