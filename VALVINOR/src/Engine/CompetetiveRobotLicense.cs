using QLicense;

namespace VALVINOR.Engine;

/// <summary>
/// A licence given as text for a competitive robot; it is checked but never stored.
/// </summary>
public class CompetetiveRobotLicense : LicenseEntity
{
}
