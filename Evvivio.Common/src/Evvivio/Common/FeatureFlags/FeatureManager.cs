/*
 * Loads enum-keyed feature flags from JSON settings files and answers whether a flag is on.
 * LoadFlags reads each file through the text reader and merges the top-level properties, so later
 * files override earlier ones. It maps property names onto values of T and sets every unmentioned
 * value to false. IsEnabled reads only the dictionary that LoadFlags fills, so LoadFlags must run
 * first; before it runs, IsEnabled throws KeyNotFoundException.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Collections.Generic;
using System.Reflection;
using Evvivio.Common.Files;

namespace Evvivio.Common.FeatureFlags;

public class FeatureManager<T> : IFeatureManager<T>
    where T : struct, Enum
{
    public Assembly LaunchedAssembly { get; }

    protected readonly Evvivio.Common.Files.ITextReader textReader;
    protected string[] flagsFilenames;

    protected readonly Dictionary<T, bool> allFeatureFlags;

    /// <param name="flagsFilenames">Appsetting.json file names</param>
    /// <param name="textReader">Reader used to load the flag files</param>
    public FeatureManager(string[] flagsFilenames, Evvivio.Common.Files.ITextReader textReader = null, Assembly launchedAssembly = null)
    {
        ArgumentNullException.ThrowIfNull(flagsFilenames);
        this.textReader = textReader ?? new FileTextReader();
        this.flagsFilenames = flagsFilenames;
        allFeatureFlags = new(AllowedFlags.Length);
        // The assembly is handed to IsFeatureEnabled for each flag; with no argument and no entry
        // assembly, construction throws.
        LaunchedAssembly = launchedAssembly ?? Assembly.GetEntryAssembly() ?? throw new ArgumentException("You should set launched assembly manually", nameof(launchedAssembly));
    }

    public virtual void LoadFlags()
    {
        allFeatureFlags.Clear();
        // Existence is checked with File.Exists even when a custom reader is injected, so at least
        // one listed file must exist on disk for any flag to load.
        if (flagsFilenames.Length == 0 || Array.Exists(flagsFilenames, fn => File.Exists(fn)) == false)
        {
            // if not exists any appsettings file, set all flags as disabled
            FillOtherFlagsAs(false);
            return;
        }
        var options = new JsonSerializerOptions { AllowTrailingCommas = true };
        // Missing files read as empty and are skipped, and a root that is not an object makes
        // EnumerateObject throw. With A {X:true,Y:false} then B {Y:true,Z:true}, X comes from A,
        // and Y and Z come from B.
        var flags = flagsFilenames
            .Select(fn =>
                textReader.ReadAllText(fn, System.Text.Encoding.UTF8)
            )
            .Where(jsonString => jsonString != string.Empty)
            .Select(jsonString =>
                JsonSerializer.Deserialize<JsonElement>(jsonString, options)
                    .EnumerateObject()
                    .Cast<JsonProperty>()
            )
            .Aggregate(Enumerable.Empty<JsonProperty>(), MergeProperties)
        ;
        foreach (var flag in GetFlags(flags))
        {
            // A value can arrive twice, from a repeated property or from a name plus its numeric
            // form, so the last one wins.
            if (allFeatureFlags.ContainsKey(flag.Feature))
                allFeatureFlags[flag.Feature] = flag.Enabled;
            else
                allFeatureFlags.Add(flag.Feature, flag.Enabled);
        }
        FillOtherFlagsAs(false);
    }

    private void FillOtherFlagsAs(bool value)
    {
        foreach (var flag in AllowedFlags.Where(f => !allFeatureFlags.ContainsKey(f)))
            allFeatureFlags.Add(flag, value);
    }

    protected List<SettedFlag<T>> GetFlags(IEnumerable<JsonProperty> jsonFeatures)
    {
        var flags = new List<SettedFlag<T>>(AllowedFlags.Length);
        foreach (var jsonElement in jsonFeatures)
        {
            // Names that Enum.TryParse cannot convert, including differently cased ones, are
            // skipped.
            if (Enum.TryParse(jsonElement.Name, out T value))
                flags.Add(new(value, jsonElement.Value.IsFeatureEnabled(LaunchedAssembly)));
        }
        return flags;
    }

    /// <summary>
    /// Keeps primary's order but takes same-named entries from additional, then appends the names
    /// found only in additional.
    /// </summary>
    protected static IEnumerable<JsonProperty> MergeProperties(IEnumerable<JsonProperty> primary, IEnumerable<JsonProperty> additional)
    {
        foreach (var item in primary)
            yield return additional.FirstOrDefault(p => p.Name == item.Name, item); // from additional if exists otherwise from primary
        foreach (var item in additional.Where(p => primary.All(pp => pp.Name != p.Name)))
            yield return item; // additionals not exist in primary
    }

    /// <summary>
    /// Determine feature enable or disabled.
    /// </summary>
    /// <param name="feature"></param>
    /// <returns></returns>
    public bool IsEnabled(T feature)
    {
        return allFeatureFlags[feature];
    }

    public static T[] AllowedFlags { get; } = Enum.GetValues<T>();
}
