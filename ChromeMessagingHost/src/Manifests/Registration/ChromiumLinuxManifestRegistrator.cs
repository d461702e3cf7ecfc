/*
 * Chrome registration on Linux: the base class links the manifest into Chromium's per-user
 * NativeMessagingHosts folder. Only the host name and target folder are defined here. UserProfile
 * resolves to the user's home directory.
 */
using System;
using System.IO;
using System.Runtime.Versioning;
using ChromeMessagingHost.Manifests.Serialization;

namespace ChromeMessagingHost.Manifests.Registration;

[SupportedOSPlatform("linux")]
internal class ChromiumLinuxManifestRegistrator : LinuxManifestRegistrator
{
    public ChromiumLinuxManifestRegistrator(IManifestSerializer manifestSerializer) : base(manifestSerializer)
    {
    }

    protected override string HostName => "com.evvivio.chromemessaginghost";

    /// <summary>
    /// Example: ~/.config/chromium/NativeMessagingHosts/com.evvivio.chromemessaginghost.json. Used
    /// for Browser.Chrome on Linux.
    /// </summary>
    protected override string TargetDirectoryPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
        ".config",
        "chromium",
        "NativeMessagingHosts");
}
