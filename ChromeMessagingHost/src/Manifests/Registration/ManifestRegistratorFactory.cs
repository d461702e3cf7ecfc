/*
 * Chooses a registrator from the browser and the current operating system, giving it the
 * serializer the serializer factory picks for that browser. Windows gets registry-based
 * registrators and Linux gets symlink-based ones. Other systems get PlatformNotSupportedException.
 */
using System;
using ChromeMessagingHost.Enums;
using ChromeMessagingHost.Manifests.Serialization;
using ChromeMessagingHost.Properties;

namespace ChromeMessagingHost.Manifests.Registration;

internal sealed class ManifestRegistratorFactory : IManifestRegistratorFactory
{
    private readonly IManifestSerializerFactory _serializerFactory;
    private readonly Browser _browser;

    public ManifestRegistratorFactory(IManifestSerializerFactory serializerFactory, Browser browser)
    {
        _serializerFactory = serializerFactory;
        _browser = browser;
    }

    public IManifestRegistrator GetRegistrator()
    {
        // The serializer is resolved before the switch. With ManifestSerializerFactory,
        // Browser.Unknown therefore throws there first, and the Unknown arm below is not reached.
        IManifestSerializer serializer = _serializerFactory.GetSerializer(_browser);

        // Arms are tested in order. An undefined enum value on Windows or Linux also reaches the
        // final arm.
        return _browser switch
        {
            Browser.Chrome when OperatingSystem.IsWindows() => new ChromeWindowsRegistryManifestRegistrator(serializer),
            Browser.Chrome when OperatingSystem.IsLinux() => new ChromiumLinuxManifestRegistrator(serializer),
            Browser.Firefox when OperatingSystem.IsWindows() => new FirefoxWindowsRegistryManifestRegistrator(
                serializer),
            Browser.Firefox when OperatingSystem.IsLinux() => new FirefoxLinuxManifestRegistrator(serializer),
            Browser.Yandex when OperatingSystem.IsWindows() => new YandexWindowsRegistryManifestRegistrator(serializer),
            Browser.Yandex when OperatingSystem.IsLinux() => new YandexLinuxManifestRegistrator(serializer),
            Browser.Unknown => throw new InvalidOperationException(Resources.Registrator_Exception_BrowserUnknown),
            _ => throw new PlatformNotSupportedException()
        };
    }
}
