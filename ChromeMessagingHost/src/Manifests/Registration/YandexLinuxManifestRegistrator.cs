/*
 * Yandex registration on Linux. The base class places the manifest symlink in the Yandex browser's
 * per-user NativeMessagingHosts folder under the home directory, and names it after the Yandex
 * host.
 */
using System;
using System.IO;

using System.Runtime.Versioning;

using ChromeMessagingHost.Manifests.Serialization;

namespace ChromeMessagingHost.Manifests.Registration;

[SupportedOSPlatform("linux")]
internal class YandexLinuxManifestRegistrator : LinuxManifestRegistrator
{
    public YandexLinuxManifestRegistrator(IManifestSerializer manifestSerializer) : base(manifestSerializer)
    {
    }

    protected override string HostName => "com.evvivio.yandexmessaginghost";

    /// <summary>
    /// Example:
    /// ~/.config/yandex-browser/NativeMessagingHosts/com.evvivio.yandexmessaginghost.json.
    /// </summary>
    protected override string TargetDirectoryPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
        ".config",
        "yandex-browser",
        "NativeMessagingHosts");
}
