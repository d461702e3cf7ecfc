// Replacement (stand-in) for the QLicense library, which no registry serves: only what VALVINOR calls.
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace QLicense;

/// <summary>
/// Reads a licence: BASE64 text holding XML signed with the key of the given certificate.
/// </summary>
public static class LicenseHandler
{
    /// <summary>
    /// The signature must verify against the certificate's public key before the XML is read as
    /// <paramref name="licenseType"/>. With <paramref name="checkExpiry"/> a licence past its
    /// ExpiryDate is refused. Any failure gives Invalid with its message.
    /// </summary>
    public static LicenseInfo ParseLicenseFromBASE64String(Type licenseType, string licenseString, byte[] certificateData, bool checkExpiry)
    {
        var info = new LicenseInfo { Status = LicenseStatus.Invalid };
        if (certificateData == null || certificateData.Length == 0)
        {
            info.Status = LicenseStatus.X509CertificateNotFound;
            info.ValidationMsg = "Certificate not found.";
            return info;
        }
        try
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(licenseString ?? "")));

            if (!VerifySignature(document, X509CertificateLoader.LoadCertificate(certificateData)))
            {
                info.ValidationMsg = "The licence signature is not valid.";
                return info;
            }

            var signature = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
            signature.ParentNode.RemoveChild(signature);
            var license = (LicenseEntity)new XmlSerializer(licenseType).Deserialize(new XmlNodeReader(document));
            if (checkExpiry && license.ExpiryDate is DateTime expiry && expiry < DateTime.Now)
            {
                info.ValidationMsg = "The licence has expired.";
                return info;
            }
            info.License = license;
            info.Status = LicenseStatus.Valid;
        }
        catch (Exception ex)
        {
            info.ValidationMsg = ex.Message;
        }
        return info;
    }

    /// <summary>
    /// Exactly one enveloped signature, checked with the certificate's key only (not with a key the
    /// document carries).
    /// </summary>
    private static bool VerifySignature(XmlDocument document, X509Certificate2 certificate)
    {
        var nodes = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
        if (nodes.Count != 1)
            return false;

        var signedXml = new SignedXml(document);
        signedXml.LoadXml((XmlElement)nodes[0]);
        using var rsa = certificate.GetRSAPublicKey();
        return rsa != null && signedXml.CheckSignature(rsa);
    }
}
