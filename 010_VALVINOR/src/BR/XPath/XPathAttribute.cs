namespace BR.XPath;

/// <summary>
/// One attribute of an XPath node.
/// </summary>
public class XPathAttribute
{
}
