/*
 * Serializes a Manifest to JSON with Json.NET, then drops the properties a subclass lists before
 * writing. Subclasses decide how to build the Manifest and which properties to leave out.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using ChromeMessagingHost.NativeMessagingCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ChromeMessagingHost.Manifests.Serialization;

internal abstract class ManifestJsonSerializer : IManifestSerializer
{
    protected abstract ImmutableArray<string> JsonPropertiesToIgnore { get; }

    public void WriteManifest(Stream stream, string hostName, string nativeHostFilePath, string description,
        IEnumerable<string> allowedOrigins)
    {
        Manifest manifest = CreateManifest(hostName, nativeHostFilePath, description, allowedOrigins);

        string json = JsonConvert.SerializeObject(manifest);
        // The JSON is parsed back into a JObject so properties can be removed by their JSON names.
        JObject jManifest = JObject.Parse(json);

        // Only top-level properties are looked up, and a name that is not present is skipped.
        foreach (string jsonPropertyToIgnore in JsonPropertiesToIgnore)
        {
            JToken? property = jManifest.Property(jsonPropertyToIgnore);
            property?.Remove();
        }

        using StreamWriter streamWriter = new StreamWriter(stream, leaveOpen: true);
        using JsonTextWriter jsonTextWriter = new JsonTextWriter(streamWriter);
        // leaveOpen keeps the caller's stream open; disposing the writers flushes the JSON into
        // it.
        jManifest.WriteTo(jsonTextWriter);
    }

    protected abstract Manifest CreateManifest(string hostName, string nativeHostFilePath, string description,
        IEnumerable<string> allowedOrigins);
}
