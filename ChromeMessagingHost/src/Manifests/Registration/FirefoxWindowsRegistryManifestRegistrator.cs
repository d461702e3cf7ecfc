/*
 * Firefox registration on Windows. The base class writes the manifest path into a per-user Mozilla
 * registry key, and the key's name ends with the host name declared here.
 */
using System.Runtime.Versioning;
using ChromeMessagingHost.Manifests.Serialization;

namespace ChromeMessagingHost.Manifests.Registration;

[SupportedOSPlatform("windows")]
internal class FirefoxWindowsRegistryManifestRegistrator : WindowsRegistryManifestRegistrator
{
    public FirefoxWindowsRegistryManifestRegistrator(IManifestSerializer manifestSerializer) : base(manifestSerializer)
    {
    }

    protected override string HostName => "com.evvivio.firefoxmessaginghost";

    /// <summary>
    /// Example: HKCU\SOFTWARE\Mozilla\NativeMessagingHosts\com.evvivio.firefoxmessaginghost.
    /// </summary>
    protected override string RegistryKeyPath =>
        $@"SOFTWARE\Mozilla\NativeMessagingHosts\{HostName}";
}
