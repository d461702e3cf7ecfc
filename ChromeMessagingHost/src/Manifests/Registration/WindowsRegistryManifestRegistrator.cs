/*
 * Windows registration through the registry: RegisterCore opens or creates a key under
 * HKEY_CURRENT_USER and stores the manifest path in it. Unregister deletes that key. Subclasses
 * provide only the key path.
 */
using Microsoft.Win32;

using System.Runtime.Versioning;

using ChromeMessagingHost.Manifests.Serialization;

namespace ChromeMessagingHost.Manifests.Registration;

[SupportedOSPlatform("windows")]
internal abstract class WindowsRegistryManifestRegistrator : ManifestRegistrator
{
    protected abstract string RegistryKeyPath { get; }

    protected WindowsRegistryManifestRegistrator(IManifestSerializer manifestSerializer) : base(manifestSerializer)
    {
    }

    protected override void RegisterCore(string manifestFilePath)
    {
        using RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath, true) ??
                                Registry.CurrentUser.CreateSubKey(RegistryKeyPath, true);
        // The empty name sets the key's default value; the manifest path is stored there.
        key.SetValue("", manifestFilePath, RegistryValueKind.String);
    }

    public override void Unregister()
    {
        using RegistryKey? key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath, true);
        if (key is null)
        {
            // Registration subkey does not exist - unregistration can be considered successful
            return;
        }

        // DeleteSubKey throws if the key has subkeys of its own.
        Registry.CurrentUser.DeleteSubKey(RegistryKeyPath);
    }
}
