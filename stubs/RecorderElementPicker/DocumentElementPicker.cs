// Stand-in for a recorder element picker: it picks on a document instead of the screen.
using System.Text.RegularExpressions;
using System.Threading.Channels;
using System.Xml.XPath;
using BR.XPath;

namespace EVVIVIO.Recorder.Picker.StandIn;

/// <summary>
/// A pick is an XPath line: the element it finds gives XPath settings of its path (names,
/// attributes, position among same-named siblings); an empty line gives no settings.
/// </summary>
public sealed class DocumentElementPicker(string name, IXPathNavigable? document, ChannelReader<string> picks) : IElementPicker
{
    public async Task<ElementPickResult?> PickElementAsync(ElementPickOptions options, CancellationToken cancellationToken)
    {
        Console.WriteLine($"Pick on the {name}: type the XPath of an element and Enter (Esc or Ctrl+K in the recorder's window).");
        var xpath = await picks.ReadAsync(cancellationToken);

        return string.IsNullOrWhiteSpace(xpath) ? new ElementPickResult(null) : new ElementPickResult(ToSettings(Select(xpath.Trim())));
    }

    public Task<IReadOnlyList<XPathSettings>> GetStructureColumnsAsync(XPathSettings structure, CancellationToken cancellationToken)
    {
        // A wrapper of one element (table > tbody) is passed through; the rows are the children of the
        // most frequent name, and each cell of the last row makes a column matched to the row before.
        var element = Select(structure.XPath);
        var children = Children(element);
        while (children.Count == 1 && Children(children[0]).Count > 0)
            children = Children(children[0]);

        var rows = children.GroupBy(c => c.LocalName).MaxBy(g => g.Count())?.ToList();
        if (rows is null)
            return Task.FromResult<IReadOnlyList<XPathSettings>>([structure]);

        var previous = rows.Count > 1 ? Children(rows[^2]) : null;
        var cells = Children(rows[^1]);
        IReadOnlyList<XPathSettings> columns = cells.Count == 0
            ? [Pattern(rows[^1], rows.Count > 1 ? rows[^2] : null)]
            : cells.Select((cell, i) => Pattern(cell, previous?.ElementAtOrDefault(i))).ToList();
        return Task.FromResult(columns);
    }

    public Task<IReadOnlyList<string>> GetValuesAsync(XPathSettings settings, CancellationToken cancellationToken)
    {
        IReadOnlyList<string> values = Navigator().Select(settings.XPath).Cast<XPathNavigator>().Select(ValueOf).ToList();
        return Task.FromResult(values);
    }

    private XPathNavigator Navigator() =>
        document?.CreateNavigator() ?? throw new InvalidOperationException($"No {name} was given at start.");

    private XPathNavigator Select(string xpath) =>
        Navigator().SelectSingleNode(xpath) is { NodeType: XPathNodeType.Element } element
            ? element
            : throw new InvalidOperationException($"No element of the {name} at {xpath}.");

    private static XPathSettings Pattern(XPathNavigator element, XPathNavigator? other)
    {
        var settings = ToSettings(element);
        if (other is not null)
            settings.ReconfigureByXPath(ToSettings(other).XPath, false);
        return settings;
    }

    /// <summary>The XPath settings of an element's path; the studio's element selector stand-in picks with it too.</summary>
    public static XPathSettings ToSettings(XPathNavigator element)
    {
        var nodes = new List<XPathNode>();
        var current = element.Clone();
        do
        {
            var attributes = new List<XPathAttribute>();
            var attribute = current.Clone();
            if (attribute.MoveToFirstAttribute())
            {
                do attributes.Add(new XPathAttribute(attribute.LocalName, attribute.Value));
                while (attribute.MoveToNextAttribute());
            }

            var (position, count) = PositionOf(current);
            attributes.Add(new XPathAttribute(XPathAttribute.PositionName, position.ToString(), count > 1));
            nodes.Insert(0, new XPathNode(current.LocalName, attributes));
        }
        while (current.MoveToParent() && current.NodeType == XPathNodeType.Element);

        return new XPathSettings(nodes);
    }

    private static (int Position, int Count) PositionOf(XPathNavigator element)
    {
        var position = 1;
        var count = 1;
        var sibling = element.Clone();
        while (sibling.MoveToPrevious())
            if (sibling.NodeType == XPathNodeType.Element && sibling.LocalName == element.LocalName)
                position++;
        count = position;
        sibling = element.Clone();
        while (sibling.MoveToNext())
            if (sibling.NodeType == XPathNodeType.Element && sibling.LocalName == element.LocalName)
                count++;
        return (position, count);
    }

    private static List<XPathNavigator> Children(XPathNavigator element)
    {
        var children = new List<XPathNavigator>();
        var child = element.Clone();
        if (child.MoveToFirstChild())
        {
            do
                if (child.NodeType == XPathNodeType.Element)
                    children.Add(child.Clone());
            while (child.MoveToNext());
        }

        return children;
    }

    // The element's text; a window of the desktop tree has none and gives its Name.
    private static string ValueOf(XPathNavigator element)
    {
        var text = Regex.Replace(element.Value, @"\s+", " ").Trim();
        return text.Length > 0 ? text : element.GetAttribute("Name", string.Empty);
    }
}
