using System.IO;

namespace VALVINOR.Engine;

/// <summary>
/// The public certificate that licences are signed against, embedded in this assembly as
/// "VALVINOR.Engine.License.cer". None ships, so it is empty and every licence is refused.
/// </summary>
public static class Certificate
{
    private const string ResourceName = "VALVINOR.Engine.License.cer";

    /// <summary>
    /// The certificate's bytes; empty when none is embedded.
    /// </summary>
    public static byte[] GetCertificate()
    {
        using Stream stream = typeof(Certificate).Assembly.GetManifestResourceStream(ResourceName);
        if (stream is null)
            return Array.Empty<byte>();

        using var memory = new MemoryStream();
        stream.CopyTo(memory);
        return memory.ToArray();
    }
}
