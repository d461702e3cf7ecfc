/*
 * Registers or removes the browser's native host manifest.
 */
namespace ChromeMessagingHost.Manifests.Registration;

internal interface IManifestRegistrator
{
    void Register(string nativeHostFilePath, string id);

    void Unregister();
}
