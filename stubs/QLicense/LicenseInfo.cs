// Replacement (stand-in) for the QLicense library, which no registry serves: only what VALVINOR calls.
namespace QLicense;

/// <summary>
/// Result of parsing a licence: its status, a message when it is refused, and the licence itself
/// when it is valid.
/// </summary>
public class LicenseInfo
{
    public LicenseStatus Status { get; set; }

    public string ValidationMsg { get; set; }

    public LicenseEntity License { get; set; }
}
