using BR.Enums;
using BR.XPath;
using System.Threading.Tasks;

namespace Studio.Selectors;

/// <summary>
/// Picks an element on the screen or a page and gives its XPath settings.
/// </summary>
public interface IElementSelectorProvider
{
    /// <summary>
    /// While true, the selector lets clicks through instead of picking.
    /// </summary>
    bool IgnoreSelection { get; set; }

    /// <summary>
    /// The picked element's settings, or null when nothing was picked.
    /// </summary>
    Task<XPathSettings?> SelectElementAsync(ElementSelectorOptions options);
}
