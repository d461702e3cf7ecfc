/*
 * Shared registration flow: Register writes the manifest JSON into the app base directory through
 * the injected serializer, then calls RegisterCore so the browser can find it. Subclasses supply
 * the host name, the browser-facing registration step and Unregister.
 */
using System;
using System.IO;
using ChromeMessagingHost.Manifests.Serialization;

namespace ChromeMessagingHost.Manifests.Registration;

internal abstract class ManifestRegistrator : IManifestRegistrator
{
    private readonly IManifestSerializer _manifestSerializer;
    protected abstract string HostName { get; }

    public abstract void Unregister();

    protected abstract void RegisterCore(string manifestFilePath);

    protected ManifestRegistrator(IManifestSerializer manifestSerializer)
    {
        _manifestSerializer = manifestSerializer;
    }

    public void Register(string nativeHostFilePath, string id)
    {
        var manifestFilePath = GetManifestFilePath();

        // File.Create overwrites an earlier manifest with the same name.
        using (FileStream fs = File.Create(manifestFilePath))
        {
            // The single id becomes the only allowed origin, and the description is fixed.
            _manifestSerializer.WriteManifest(fs, HostName, nativeHostFilePath, "ChromeMessagingHost", new[] { id });
        }

        // Runs after the stream is disposed, so the manifest is fully written before it is
        // registered.
        RegisterCore(manifestFilePath);
    }

    protected string GetManifestFileName()
    {
        // Example: Windows gives com.evvivio.chromemessaginghost-manifest.json, other systems
        // give com.evvivio.chromemessaginghost.json.
        return OperatingSystem.IsWindows()
            ? $"{HostName}-manifest.json"
            : $"{HostName}.json";
    }

    /// <summary>
    /// The manifest always lives next to the application binaries, whatever the browser.
    /// </summary>
    private string GetManifestFilePath()
    {
        return Path.Combine(AppContext.BaseDirectory, GetManifestFileName());
    }
}
