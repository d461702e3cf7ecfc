/*
 * Tests for locating native libraries on Linux. A manager keeps registered paths and answers a
 * requested name with the matching registered paths in probing order. A searcher walks a package
 * folder on a mock file system and returns native files for the runtime identifier nearest the
 * current one. A helper picks that nearest identifier from a runtime graph, or from fallbacks it
 * derives when the identifier is not in the graph.
 */
using System.IO.Abstractions.TestingHelpers;
using NuGet.RuntimeModel;
using ObsaNex.Nuget;
using Xunit;

namespace Program.Tests.ObsaNexNuget;

public class NativeLibraryTests
{
    /// <summary>
    /// Creates an empty file at each path; only whether the file exists matters.
    /// </summary>
    private static MockFileSystem FileSystemWith(params string[] files) =>
        new(files.ToDictionary(file => file, _ => new MockFileData([])));

    [Fact]
    public void Manager_FindsRegisteredLibrariesByProbedNames_UntilRemoved()
    {
        var manager = new LinuxNativeLibraryManager(new MockFileSystem());
        Assert.True(manager.AddNativeLibrary("/pkg/native/libfoo.so"));
        // Adding the same path a second time returns false.
        Assert.False(manager.AddNativeLibrary("/pkg/native/libfoo.so"));
        manager.AddNativeLibrary("/pkg/native/libbar.so.2");

        Assert.Equal(["/pkg/native/libfoo.so"], manager.GetPathsToNativeLibrary("foo"));
        Assert.Equal(["/pkg/native/libfoo.so"], manager.GetPathsToNativeLibrary("libfoo.so"));
        // A name is tried as given and with a lib prefix and .so suffix, so foo finds libfoo.so.
        // bar finds nothing, because libbar.so.2 is not among the forms tried for it.
        Assert.Equal(["/pkg/native/libbar.so.2"], manager.GetPathsToNativeLibrary("bar.so.2"));
        Assert.Empty(manager.GetPathsToNativeLibrary("bar"));

        Assert.True(manager.RemoveNativeLibrary("/pkg/native/libfoo.so"));
        Assert.Empty(manager.GetPathsToNativeLibrary("foo"));
    }

    [Fact]
    public void Manager_ReturnsCandidatesInProbingOrder()
    {
        var manager = new LinuxNativeLibraryManager(new MockFileSystem());
        foreach (var path in new[] { "/d/libfoo", "/c/foo", "/b/libfoo.so", "/a/foo.so" })
            manager.AddNativeLibrary(path);

        // The order is name.so, libname.so, name, libname, whatever the registration order.
        Assert.Equal(["/a/foo.so", "/b/libfoo.so", "/c/foo", "/d/libfoo"], manager.GetPathsToNativeLibrary("foo"));
    }

    [Fact]
    public void Manager_FullPathIsFoundOnlyWhenRegistered()
    {
        var manager = new LinuxNativeLibraryManager(new MockFileSystem());
        manager.AddNativeLibrary("/a/libfoo.so");
        manager.AddNativeLibrary("/b/libfoo.so");

        // A full path returns only itself when it is registered, and nothing otherwise; the
        // libfoo.so under /a is not offered.
        Assert.Equal(["/b/libfoo.so"], manager.GetPathsToNativeLibrary("/b/libfoo.so"));
        Assert.Empty(manager.GetPathsToNativeLibrary("/c/libfoo.so"));
    }

    [Fact]
    public void Searcher_FindsLibrariesOfTheNearestRuntime_AndNoneWhenNoRuntimeFits()
    {
        var fileSystem = FileSystemWith(
            "/pkg/runtimes/linux-x64/native/libe.so",
            "/pkg/Runtimes/linux-x64/Native/libz.so.1",
            "/pkg/runtimes/linux/native/libe.so",
            "/pkg/runtimes/win-x64/native/libe.so",
            "/pkg/runtimes/linux-x64/lib/net10.0/libm.so",
            "/pkg/libloose.so");
        var searcher = new LinuxNativeLibrarySearcher(new RuntimeIdentifierHelper("linux-x64"), fileSystem);

        // For linux-x64, only files under runtimes/linux-x64/native are returned, with folder
        // names matched in any case. The linux fallback, win-x64, the lib folder and the loose
        // file are all skipped. The results are sorted only so the comparison does not depend on
        // their order.
        Assert.Equal(
            ["/pkg/Runtimes/linux-x64/Native/libz.so.1", "/pkg/runtimes/linux-x64/native/libe.so"],
            searcher.FindNativeLibraries("/pkg").Order(StringComparer.Ordinal));

        var other = FileSystemWith("/pkg/runtimes/win-x64/native/libe.so", "/pkg/runtimes/osx-arm64/native/libe.so");
        Assert.Empty(new LinuxNativeLibrarySearcher(new RuntimeIdentifierHelper("linux-x64"), other).FindNativeLibraries("/pkg"));
    }

    [Fact]
    public void Searcher_TakesOnlyTheNearestFallback()
    {
        // Both unix and linux are fallbacks for linux-x64, but only the nearer linux folder is
        // used.
        var fileSystem = FileSystemWith("/pkg/runtimes/unix/native/libe.so", "/pkg/runtimes/linux/native/libe.so");
        var searcher = new LinuxNativeLibrarySearcher(new RuntimeIdentifierHelper("linux-x64"), fileSystem);

        Assert.Equal(["/pkg/runtimes/linux/native/libe.so"], searcher.FindNativeLibraries("/pkg"));
    }

    /// <summary>
    /// The helper returns one of the given identifiers in its given spelling, so Linux-X64 matches
    /// linux-x64 despite the case.
    /// </summary>
    [Theory]
    [InlineData("linux-musl-x64", "linux,linux-x64", "linux-x64")]
    [InlineData("ubuntu.99.04-x64", "unix,ubuntu-x64", "ubuntu-x64")]
    [InlineData("linux-x64", "Linux-X64", "Linux-X64")]
    public void Helper_GetsTheNearestByTheRuntimeGraph(string current, string given, string? expected)
    {
        Assert.Equal(expected, new RuntimeIdentifierHelper(current).GetNearest(given.Split(',')));
    }

    /// <summary>
    /// With an empty graph, foo.1-x64 still accepts foo and any, but not bar.
    /// </summary>
    [Theory]
    [InlineData("foo.1-x64", "any,foo", "foo")]
    [InlineData("foo.1-x64", "any,bar", "any")]
    public void Helper_ComputesFallbacksOfARuntimeNotInTheGraph(string current, string given, string? expected)
    {
        Assert.Equal(expected, new RuntimeIdentifierHelper(current, new RuntimeGraph()).GetNearest(given.Split(',')));
    }
}
