/*
 * Builds the Chrome form of a native messaging manifest: each allowed extension ID becomes a
 * chrome-extension origin, and the allowed_extensions property is left out of the JSON.
 */
using System.Collections.Immutable;
using System.Text.Json.Nodes;
using ChromeMessagingHost.NativeMessagingCore;

namespace ChromeMessagingHost.Manifests.Serialization;

internal class GoogleManifestJsonSerializer : ManifestJsonSerializer
{
	public GoogleManifestJsonSerializer()
	{
		JsonPropertiesToIgnore = ImmutableArray.Create<string>("allowed_extensions");
	}

	protected override ImmutableArray<string> JsonPropertiesToIgnore { get; }

	protected override Manifest CreateManifest(
		string hostName,
		string nativeHostFilePath,
		string description,
		IEnumerable<string> allowedOrigins)
	{
		var googleOrigins = allowedOrigins
			.Select(id => $"chrome-extension://{id}/")
			.ToArray();

		return new Manifest(hostName, description, nativeHostFilePath, googleOrigins);
	}
}
