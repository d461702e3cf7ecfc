/*
 * Picks the manifest serializer for a browser.
 */
using ChromeMessagingHost.Enums;

namespace ChromeMessagingHost.Manifests.Serialization;

internal interface IManifestSerializerFactory
{
    IManifestSerializer GetSerializer(Browser browser);
}
