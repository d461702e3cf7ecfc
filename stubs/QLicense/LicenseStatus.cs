// Replacement (stand-in) for the QLicense library, which no registry serves: only what VALVINOR calls.
namespace QLicense;

/// <summary>
/// Outcome of a licence check.
/// </summary>
public enum LicenseStatus
{
    Undefined = 0,
    Valid = 1,
    Invalid = 2,
    X509CertificateNotFound = 3
}
