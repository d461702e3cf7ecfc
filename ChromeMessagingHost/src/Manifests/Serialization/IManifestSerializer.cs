/*
 * Writes a native host manifest for one host to a stream, including the allowed origins.
 */
using System.Collections.Generic;
using System.IO;

namespace ChromeMessagingHost.Manifests.Serialization
{
    internal interface IManifestSerializer
    {
         void WriteManifest(Stream stream, string hostName, string nativeHostFilePath, string description, IEnumerable<string> allowedOrigins);
    }
}
