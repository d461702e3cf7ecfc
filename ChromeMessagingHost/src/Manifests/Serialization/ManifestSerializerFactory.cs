/*
 * Maps each browser to its manifest format; Yandex shares Chrome's Google format.
 */
using System;
using ChromeMessagingHost.Enums;
using ChromeMessagingHost.Properties;

namespace ChromeMessagingHost.Manifests.Serialization;

internal sealed class ManifestSerializerFactory : IManifestSerializerFactory
{
    public IManifestSerializer GetSerializer(Browser browser)
    {
        return browser switch
        {
            Browser.Chrome => new GoogleManifestJsonSerializer(),
            Browser.Firefox => new MozillaManifestJsonSerializer(),
            Browser.Yandex => new GoogleManifestJsonSerializer(),
            Browser.Unknown => throw new InvalidOperationException(
                string.Format(Resources.ManifestSerializerFactory_BrowserUnknown, browser)),
            _ => throw new ArgumentOutOfRangeException(nameof(browser), browser, null)
        };
    }
}
