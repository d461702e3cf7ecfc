// Stand-in for the recorder's element pickers: the web page and the desktop they pick on can't run
// here, so a document given at start stands for each (an HTML page, an XML tree of windows).
using System.Threading.Channels;
using System.Xml.XPath;
using HtmlAgilityPack;
using VALVINOR.Recorder;

namespace EVVIVIO.Recorder.Picker.StandIn;

/// <summary>
/// Web modes pick on the HTML page, desktop modes on the XML tree of windows. A pick is an XPath
/// read from <paramref name="picks"/> (the console's lines in the program).
/// </summary>
public sealed class DocumentElementPickerFactory(IXPathNavigable? webPage, IXPathNavigable? desktop, ChannelReader<string> picks)
    : IElementPickerFactory
{
    public IElementPicker Create(RecorderOrPickerMode mode) =>
        mode is RecorderOrPickerMode.RecorderWeb or RecorderOrPickerMode.PickerWeb
            ? new DocumentElementPicker("web page", webPage, picks)
            : new DocumentElementPicker("desktop", desktop, picks);

    public static IXPathNavigable LoadWebPage(string path)
    {
        var page = new HtmlDocument();
        page.Load(path);
        return page;
    }

    public static IXPathNavigable LoadDesktop(string path) => new XPathDocument(path);

    /// <summary>
    /// The console's lines, read on a background thread so that a pick can be cancelled.
    /// </summary>
    public static ChannelReader<string> ReadConsoleLines()
    {
        var lines = Channel.CreateUnbounded<string>();
        new Thread(() =>
        {
            while (Console.In.ReadLine() is { } line)
                lines.Writer.TryWrite(line);
        }) { IsBackground = true, Name = "console picks" }.Start();
        return lines.Reader;
    }
}
