/*
 * Registers the Chrome host on Windows under a per-user registry key named after the host. The
 * path reads HostName virtually, so a subclass that overrides HostName gets its own key.
 */
using System.Runtime.Versioning;
using ChromeMessagingHost.Manifests.Serialization;

namespace ChromeMessagingHost.Manifests.Registration;

[SupportedOSPlatform("windows")]
internal class ChromeWindowsRegistryManifestRegistrator : WindowsRegistryManifestRegistrator
{
    public ChromeWindowsRegistryManifestRegistrator(IManifestSerializer manifestSerializer) : base(manifestSerializer)
    {
    }

    protected override string HostName => "com.evvivio.chromemessaginghost";

    /// <summary>
    /// The base class opens this path under Registry.CurrentUser, giving
    /// HKCU\SOFTWARE\Google\Chrome\NativeMessagingHosts\com.evvivio.chromemessaginghost.
    /// </summary>
    protected override string RegistryKeyPath =>
        $@"SOFTWARE\Google\Chrome\NativeMessagingHosts\{HostName}";
}
