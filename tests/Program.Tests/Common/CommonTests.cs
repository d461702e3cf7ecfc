/*
 * Checks the shared helper library through small xUnit facts and theories, each building its input
 * inline and asserting on the results, so the tests share no state. Lookups and conversions are
 * checked from both sides: a value that is present and well formed, and one that is missing, null,
 * of another kind or invalid. That shows which calls throw and which fall back to a default or to
 * false.
 */
using System.Collections.Specialized;
using Evvivio.Common;
using Evvivio.Common.JsonServices;
using Evvivio.Common.Objects;
using Evvivio.Common.Reflection;
using VALVINOR.Extensions;
using Xunit;
using JsonNode = System.Text.Json.Nodes.JsonNode;

namespace Program.Tests.Common;

public class JsonTests
{
    [Fact]
    public void ChainedLookUpsAndTryMethodsTolerateMissingAndOtherKinds()
    {
        // The object under "a" holds one value of each JSON kind, so each Try method can be
        // checked against a matching kind and a mismatched one; the wrapper is disposed when the
        // method ends.
        using var json = new JsonObject("""{"a": {"b": 3, "s": "x", "f": true, "n": null, "d": 3.5, "t": "2026-12-14T08:00:00"}, "arr": [1]}""");

        Assert.Equal(3, json["a"]["b"].GetInt32());
        Assert.True(json["a"]["b"].TryGetInt32(out var i) && i == 3);
        Assert.False(json["a"]["d"].TryGetInt32(out _));
        Assert.True(json["a"]["d"].TryGetDouble(out var d) && d == 3.5);
        Assert.False(json["a"]["s"].TryGetInt32(out _));
        Assert.True(json["a"]["s"].TryGetString(out var s) && s == "x");
        // A JSON null counts as a string here: TryGetString succeeds and yields null.
        Assert.True(json["a"]["n"].TryGetString(out var n) && n is null);
        Assert.False(json["a"]["b"].TryGetString(out _));
        Assert.False(json["a"]["s"].TryGetBoolean(out _));
        Assert.True(json["a"]["f"].TryGetBoolean(out var f) && f);
        Assert.True(json["a"]["t"].TryGetDateTime(out var t) && t == new DateTime(2026, 12, 14, 8, 0, 0));
        Assert.False(json["a"]["b"].TryGetDateTime(out _));
        // A chain through a missing key keeps going without throwing; only the final Try reports
        // failure.
        Assert.False(json["missing"]["b"]["c"].TryGetInt32(out _));
        // Looking up a property on an array gives an element whose text is empty, while a found
        // string prints as raw JSON with its quotes.
        Assert.Equal(string.Empty, json["arr"]["x"].ToString());
        Assert.Equal("\"x\"", json["a"]["s"].ToString());
        // Unlike the Try methods, the Get methods throw on a missing value.
        Assert.Throws<InvalidOperationException>(() => json["missing"].GetInt32());
    }

    [Fact]
    public void NodeExtensionsGiveDefaultsOnFailure()
    {
        // This is the System.Text.Json node, not the JsonObject wrapper above; indexing a missing
        // key gives a null node, and the extensions are called on that null.
        var node = JsonNode.Parse("""{"a": 5, "s": "x"}""");
        Assert.Equal(5, node["a"].GetValueOrDefault<int>());
        // A string that is not a number gives the type's default, 0, instead of throwing.
        Assert.Equal(0, node["s"].GetValueOrDefault<int>());
        Assert.True(node["s"].TryGetValue<string>(out var s) && s == "x");
        Assert.False(node["missing"].TryGetValue<int>(out _));
        Assert.False(node["missing"].HasValue());
    }
}

public class PathTests
{
    [Fact]
    public void FilePathValidatesAndComparesPerOperatingSystem()
    {
        FilePath path = "dir/File.txt";
        Assert.Equal("dir/File.txt", (string)path);
        Assert.True(path == new FilePath("dir/File.txt"));
        // Equality ignores letter case only on Windows, so the expected result depends on the
        // operating system.
        Assert.Equal(OperatingSystem.IsWindows(), path == new FilePath("dir/file.txt"));
        Assert.Equal(path.GetHashCode(), new FilePath("dir/File.txt").GetHashCode());
        // A path holding a null character is rejected when it is constructed.
        Assert.Throws<ArgumentException>(() => new FilePath("dir/a\0b.txt"));
        // Casting a null path to string gives an empty string instead of throwing.
        Assert.Equal(string.Empty, (string)(FilePath)null);
    }

    [Fact]
    public void DirectoryPathConvertsBothWays()
    {
        DirectoryPath dir = "a/b";
        Assert.Equal("a/b", dir.Path);
        // As with FilePath, a null DirectoryPath converts to an empty string.
        Assert.Equal(string.Empty, (string)(DirectoryPath)null);
    }
}

public class ThreadSafeObservableCollectionTests
{
    [Fact]
    public void ChangesNotifyAndEnumerationIsASnapshot()
    {
        // Trace: Add(3) gives [1,2,3], Insert gives [0,1,2,3], Remove(2) gives [0,1,3], setting
        // [0] replaces 0 with 9, the loop adds 4, RemoveAt(0) removes the 9, and Clear resets,
        // seven events in all.
        var collection = new ThreadSafeObservableCollection<int>([1, 2]);
        var actions = new List<NotifyCollectionChangedAction>();
        collection.CollectionChanged += (_, e) => actions.Add(e.Action);

        collection.Add(3);
        collection.Insert(0, 0);
        collection.Remove(2);
        collection[0] = 9;
        // Adding inside foreach would throw with List<T>; here the loop walks a snapshot, so the
        // Add goes through and raises an Add event.
        foreach (var item in collection)
            if (item == 9)
                collection.Add(4);
        collection.RemoveAt(0);
        collection.Clear();

        Assert.Equal([NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove,
            NotifyCollectionChangedAction.Replace, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove,
            NotifyCollectionChangedAction.Reset], actions);
        Assert.Empty(collection);
    }
}

public class StringExtensionsTests
{
    /// <summary>
    /// A single space is a valid .NET pattern, yet the expected result is false, so blank text
    /// counts as invalid.
    /// </summary>
    [Theory]
    [InlineData("a+", true)]
    [InlineData("(a", false)]
    [InlineData(" ", false)]
    public void IsValidRegex(string pattern, bool expected) => Assert.Equal(expected, pattern.IsValidRegex());

    /// <summary>
    /// Only an https address made of scheme and host passes; plain http, a path or a fragment each
    /// fail.
    /// </summary>
    [Theory]
    [InlineData("https://host.example", true)]
    [InlineData("http://host.example", false)]
    [InlineData("https://host.example/path", false)]
    [InlineData("https://host.example/#f", false)]
    public void IsValidMasterUrl(string url, bool expected) => Assert.Equal(expected, url.IsValidMasterUrl());

    [Fact]
    public void PathAndNameChecks()
    {
        Assert.True("dir/file".IsValidFileSystemPath());
        Assert.False("a\0b".IsValidFileSystemPath());
        // The name check rejects the separator that the path check accepts.
        Assert.False("dir/file".IsValidFileSystemName());
        Assert.True("ABC".ContainsIgnoreCase("b"));
        // A null replacement drops the invalid character: "a/b" becomes "ab".
        Assert.Equal("ab", "a/b".ReplaceInvalidFileNameChars(null));
        // With whitespaceToo the space is replaced as well as the slash.
        Assert.Equal("a_b_c", "a/b c".ReplaceInvalidFileNameChars('_', whitespaceToo: true));
        Assert.Equal("", "".ReplaceInvalidFileNameChars('_'));
    }
}

public class ObjectTests
{
    /// <summary>
    /// Holds only private members, so the reflection helpers below are the only way in.
    /// </summary>
    private class Holder
    {
        private int _secret = 7;
        private void Set(int value) => _secret = value;
    }

    [Fact]
    public void NullabilityAssertionNamesTheExpression()
    {
        string text = null;
        int? number = null;
        Assert.Equal("x", "x".ThrowIfNull());
        Assert.Equal(5, ((int?)5).ThrowIfNull());
        // The message carries the source text of the argument, "text" or "number", and the
        // exception is a NullReferenceException rather than an ArgumentNullException.
        Assert.Equal("text asserted to not be null.", Assert.Throws<NullReferenceException>(() => text.ThrowIfNull()).Message);
        Assert.Equal("number asserted to not be null.", Assert.Throws<NullReferenceException>(() => number.ThrowIfNull()).Message);
    }

    [Fact]
    public void MemberReflectionReachesPrivateMembers()
    {
        var holder = new Holder();
        // The returned delegate calls the private Set with 42, which the field read then confirms.
        holder.ExtractPrivateAction<int>("Set")(42);
        Assert.Equal(42, holder.ExtractPrivateField<int>("_secret"));
        // Asking for a parameter type the method does not take gives null rather than throwing.
        Assert.Null(holder.ExtractPrivateAction<string>("Set"));
        // A field that does not exist ends in a NullReferenceException.
        Assert.Throws<NullReferenceException>(() => holder.ExtractPrivateField<int>("missing"));
    }
}
