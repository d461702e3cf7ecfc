namespace BR.XPath;

/// <summary>
/// One node of an element's XPath.
/// </summary>
public class XPathNode
{
}
