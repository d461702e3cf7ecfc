/*
 * Firefox registration on Linux. The base class places a symbolic link to the manifest, which
 * lives in the app directory, inside Mozilla's per-user native-messaging-hosts folder under the
 * home directory. The host name here determines the link's file name.
 */
using System;
using System.IO;
using System.Runtime.Versioning;
using ChromeMessagingHost.Manifests.Serialization;

namespace ChromeMessagingHost.Manifests.Registration;

[SupportedOSPlatform("linux")]
internal class FirefoxLinuxManifestRegistrator : LinuxManifestRegistrator
{
    public FirefoxLinuxManifestRegistrator(IManifestSerializer manifestSerializer) : base(manifestSerializer)
    {
    }

    protected override string HostName => "com.evvivio.firefoxmessaginghost";

    /// <summary>
    /// Example: ~/.mozilla/native-messaging-hosts/com.evvivio.firefoxmessaginghost.json, a link to
    /// the manifest in the app directory.
    /// </summary>
    protected override string TargetDirectoryPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
        ".mozilla",
        "native-messaging-hosts");
}
