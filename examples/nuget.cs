#:project ../ObsaNex.Nuget/ObsaNex.Nuget.csproj
// ObsaNex.Nuget: the native libraries of a package folder for this platform, the runtime's probing
// of them by name, and packages.config written from a lock file (project.assets.json).
// Usage: dotnet run examples/nuget.cs <folder> <lock file>
using System.IO.Abstractions;
using BR.Dependencies;
using BR.NuGet;
using ObsaNex.Nuget;

if (args.Length < 2)
{
    Console.WriteLine("usage: dotnet run examples/nuget.cs <folder> <lock file>");
    return 1;
}

var fileSystem = new FileSystem();
var folder = Path.GetFullPath(args[0]);

// 1. The libraries under runtimes/<rid>/native of the runtime identifier nearest to this one.
var searcher = new LinuxNativeLibrarySearcher(new RuntimeIdentifierHelper(), fileSystem);
var libraries = searcher.FindNativeLibraries(folder).ToList();
Console.WriteLine($"native libraries for {System.Runtime.InteropServices.RuntimeInformation.RuntimeIdentifier} in {folder}: {libraries.Count}");

// 2. Each one registered and found again by its name without "lib" and ".so", as DllImport names it.
var manager = new LinuxNativeLibraryManager(fileSystem);
foreach (var library in libraries)
{
    manager.AddNativeLibrary(library);
    var fileName = Path.GetFileName(library);
    var name = fileName.StartsWith("lib") ? fileName[3..] : fileName;
    name = name.EndsWith(".so") ? name[..^3] : name;
    Console.WriteLine($"  {name} -> {string.Join(", ", manager.GetPathsToNativeLibrary(name))}");
}

// 3. packages.config of the lock file's packages for the framework this process runs on.
var packagesConfigPath = Path.Combine(Path.GetTempPath(), "obsanex-nuget-example", "packages.config");
if (File.Exists(packagesConfigPath))
    File.Delete(packagesConfigPath);
var framework = new NuGetFrameworkProvider();
var packagesConfig = new LocalDependencyPackagesConfigLocal(fileSystem, new PackagesConfigFactory(fileSystem), new LocalDependencyConfig(fileSystem, Path.GetFullPath(args[1])), framework);
packagesConfig.CopyTo(packagesConfigPath);
Console.WriteLine($"{packagesConfigPath} ({framework.CurrentFramework.GetShortFolderName()}):");
Console.WriteLine(File.Exists(packagesConfigPath) ? File.ReadAllText(packagesConfigPath) : "(not written: the lock file has no packages for this framework)");
return 0;
