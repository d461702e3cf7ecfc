using System;
using System.Reflection;
using VALVINOR.Core;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager;

/// <summary>
/// Makes the activity types of the project's installed packages known to the engine.
/// </summary>
public static class PackageActivities
{
    public static void Load(ProjectPackages packages)
    {
        foreach (var path in packages.GetLibAssemblies())
        {
            try
            {
                ActivityManager.LoadActivities(Assembly.LoadFrom(path));
            }
            catch (Exception)
            {
                // An assembly that can't be loaded brings no activities.
            }
        }
    }
}
