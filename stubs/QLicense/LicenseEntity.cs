// Replacement (stand-in) for the QLicense library, which no registry serves: only what VALVINOR calls.
using System.Xml.Serialization;

namespace QLicense;

/// <summary>
/// Base of the licence types that <see cref="LicenseHandler"/> reads from signed XML.
/// </summary>
public abstract class LicenseEntity
{
    /// <summary>
    /// Null means the licence never expires.
    /// </summary>
    [XmlElement]
    public DateTime? ExpiryDate { get; set; }
}
