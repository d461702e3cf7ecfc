/*
 * Produces the manifest registrator for the configured browser.
 */
namespace ChromeMessagingHost.Manifests.Registration;

internal interface IManifestRegistratorFactory
{
    IManifestRegistrator GetRegistrator();
}
