/*
 * Linux registration through a symbolic link. The link sits in the browser's folder, is named
 * after the manifest file, and points at the manifest in the app directory. Unregister removes
 * only the link and leaves the manifest file in place.
 */
using System.IO;
using System.Runtime.Versioning;
using ChromeMessagingHost.Manifests.Serialization;

namespace ChromeMessagingHost.Manifests.Registration;

[SupportedOSPlatform("linux")]
internal abstract class LinuxManifestRegistrator : ManifestRegistrator
{
    protected abstract string TargetDirectoryPath { get; }

    protected LinuxManifestRegistrator(IManifestSerializer manifestSerializer) : base(manifestSerializer)
    {
    }

    protected override void RegisterCore(string manifestFilePath)
    {
        FileInfo symlinkInfo = GetSymbolicLinkInfo();
        // An existing link is removed first; without this step CreateSymbolicLink would fail on
        // re-registration.
        if (symlinkInfo.Exists)
        {
            symlinkInfo.Delete();
        }

        // Creates any missing folders in the target path, and does nothing if they already exist.
        symlinkInfo.Directory?.Create();
        File.CreateSymbolicLink(symlinkInfo.FullName, manifestFilePath);
    }

    public override void Unregister()
    {
        FileInfo symlinkInfo = GetSymbolicLinkInfo();
        if (symlinkInfo.Exists)
        {
            symlinkInfo.Delete();
        }
    }

    private FileInfo GetSymbolicLinkInfo()
    {
        string symlinkPath = Path.Combine(TargetDirectoryPath, GetManifestFileName());
        return new FileInfo(symlinkPath);
    }
}
