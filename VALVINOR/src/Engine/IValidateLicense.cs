using QLicense;

namespace VALVINOR.Engine;

/// <summary>
/// Checks the licence of this installation.
/// </summary>
public interface IValidateLicense
{
    LicenseInfo ValidateLicenseByPath(string pathLic = null);
}
