// Stand-in for the element selector, which picks on the screen: here it picks an element of a page
// given at start, by an XPath typed on the console.
using BR.Enums;
using BR.XPath;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using Studio.Selectors;
using EVVIVIO.Recorder.Picker.StandIn;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.XPath;

namespace StudioStandIns;

public class ConsolePageElementSelector : IElementSelectorProvider
{
    private readonly IXPathNavigable _page;
    private readonly TextReader _input;
    private readonly TextWriter _output;

    public ConsolePageElementSelector(string pagePath, TextReader input, TextWriter output)
    {
        var page = new HtmlDocument();
        page.Load(pagePath);
        _page = page;
        _input = input;
        _output = output;
    }

    public bool IgnoreSelection { get; set; }

    /// <summary>
    /// An empty line picks nothing; an XPath that finds no element throws.
    /// </summary>
    public async Task<XPathSettings?> SelectElementAsync(ElementSelectorOptions options)
    {
        _output.WriteLine("Select an element: type its XPath on the page and Enter.");
        var xpath = (await Task.Run(_input.ReadLine))?.Trim();
        if (string.IsNullOrEmpty(xpath))
            return null;

        if (_page.CreateNavigator()!.SelectSingleNode(xpath) is not { NodeType: XPathNodeType.Element } element)
            throw new InvalidOperationException($"No element of the page at {xpath}.");

        return DocumentElementPicker.ToSettings(element);
    }
}
