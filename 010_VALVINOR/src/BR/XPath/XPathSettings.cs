namespace BR.XPath;

/// <summary>
/// Element selector settings of a step property (see StepPropertyValue.XPathSettings).
/// </summary>
public class XPathSettings
{
}
