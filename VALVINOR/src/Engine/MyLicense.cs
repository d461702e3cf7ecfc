using QLicense;

namespace VALVINOR.Engine;

/// <summary>
/// The licence of this installation, stored as license.lic.
/// </summary>
public class MyLicense : LicenseEntity
{
}
