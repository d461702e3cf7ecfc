/*
 * Bundles the settings of one scrape into a sealed record. The constructor sets all six
 * properties, they stay settable afterwards, and record equality compares them all by value.
 */
using VALVINOR.Recorder;

namespace VALVINOR.Engine.Recorder;

public sealed record ScraperMessage
{
    public string XmlString { get; set; }
    public string XpathNewPage { get; set; }
    public bool UseFirstRowAsHeader { get; set; }
    public bool UseVerticalScrolling { get; set; }
    public bool UseHorizontalScrolling { get; set; }
    public RecorderOrPickerMode ElementPickerMode { get; set; }

    /// <summary>
    /// No argument is checked, so null strings are stored as given.
    /// </summary>
    public ScraperMessage(string xmlString, string xpathNewPage, bool useFirstRowAsHeader, bool useVerticalScrolling, bool useHorizontalScrolling, RecorderOrPickerMode elementPickerMode)
    {
        XmlString = xmlString;
        XpathNewPage = xpathNewPage;
        UseFirstRowAsHeader = useFirstRowAsHeader;
        UseVerticalScrolling = useVerticalScrolling;
        UseHorizontalScrolling = useHorizontalScrolling;
        ElementPickerMode = elementPickerMode;
    }
}
