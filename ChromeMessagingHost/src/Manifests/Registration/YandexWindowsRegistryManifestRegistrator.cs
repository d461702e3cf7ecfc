/*
 * Yandex registration on Windows. It reuses the Chrome key template, so the key becomes
 * SOFTWARE\Google\Chrome\NativeMessagingHosts\com.evvivio.yandexmessaginghost.
 */
using System.Runtime.Versioning;

using ChromeMessagingHost.Manifests.Serialization;

namespace ChromeMessagingHost.Manifests.Registration;

[SupportedOSPlatform("windows")]
internal class YandexWindowsRegistryManifestRegistrator : ChromeWindowsRegistryManifestRegistrator
{
    public YandexWindowsRegistryManifestRegistrator(IManifestSerializer manifestSerializer) : base(manifestSerializer)
    {
    }

    protected override string HostName => "com.evvivio.yandexmessaginghost";
}
