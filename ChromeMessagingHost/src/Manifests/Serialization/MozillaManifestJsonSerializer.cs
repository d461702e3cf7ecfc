/*
 * Firefox manifest format: builds the Manifest with the origins passed as allowed extensions, and
 * strips "allowed_origins" from the written JSON.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ChromeMessagingHost.NativeMessagingCore;

namespace ChromeMessagingHost.Manifests.Serialization;

internal sealed class MozillaManifestJsonSerializer : ManifestJsonSerializer
{
    public MozillaManifestJsonSerializer()
    {
        // This property is removed from the output.
        JsonPropertiesToIgnore = ImmutableArray.Create("allowed_origins");
    }

    protected override ImmutableArray<string> JsonPropertiesToIgnore { get; }

    protected override Manifest CreateManifest(string hostName, string nativeHostFilePath, string description,
        IEnumerable<string> allowedOrigins)
    {
        // An array is reused as is; any other sequence is copied into a new array.
        string[] allowedExtensions = (allowedOrigins as string[]) ?? allowedOrigins.ToArray();
        return new Manifest(hostName, description, nativeHostFilePath, allowedExtensions);
    }
}
