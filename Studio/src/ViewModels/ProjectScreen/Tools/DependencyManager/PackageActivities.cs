using System;
using System.Runtime.Loader;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager;

/// <summary>
/// Makes the activity types of the project's installed packages known to the engine: ActivityManager
/// looks through every assembly loaded, so loading the packages' assemblies is enough. Each load
/// has a context of its own: an updated package's assembly, whose name is loaded already, comes in
/// beside the old one, and the engine takes the types loaded last.
/// </summary>
public static class PackageActivities
{
    public static void Load(ProjectPackages packages)
    {
        var context = new AssemblyLoadContext(null);
        foreach (var path in packages.GetLibAssemblies())
        {
            try
            {
                context.LoadFromAssemblyPath(path);
            }
            catch (Exception)
            {
                // An assembly that can't be loaded brings no activities.
            }
        }
    }
}
