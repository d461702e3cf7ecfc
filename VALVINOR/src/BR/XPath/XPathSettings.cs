using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;
using Evvivio.Activities.Properties;

namespace BR.XPath;

/// <summary>
/// The XPath of an element as its nodes, root first, each of which can be turned off and
/// whose conditions can be turned off one by one.
/// </summary>
public class XPathSettings : INotifyPropertyChanged
{
    public XPathSettings()
    {
        Nodes.CollectionChanged += OnNodesChanged;
    }

    public XPathSettings(IEnumerable<XPathNode> nodes) : this()
    {
        foreach (var node in nodes)
            Nodes.Add(node);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public ObservableCollection<XPathNode> Nodes { get; } = new();

    /// <summary>
    /// The enabled nodes joined by /; a disabled node leaves a // gap.
    /// </summary>
    [XmlIgnore]
    public string XPath
    {
        get
        {
            var builder = new StringBuilder();
            var gap = false;
            foreach (var node in Nodes)
            {
                if (!node.IsEnabled)
                {
                    gap = true;
                    continue;
                }

                builder.Append(gap ? "//" : "/").Append(node.XPath);
                gap = false;
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// Makes these settings match the element at <paramref name="xpath"/> too: both paths must have
    /// the same steps by name, and each enabled condition the other path does not share is turned
    /// off. With <paramref name="sameParents"/> only the last node may differ. Nothing changes
    /// when it throws.
    /// </summary>
    public void ReconfigureByXPath(string xpath, bool sameParents)
    {
        var steps = ParseSteps(xpath);
        if (steps.Count != Nodes.Count)
            throw new InvalidOperationException(LocalizedStrings.XPathSettings_ReconfigureByXPath_Error);

        var differing = new List<XPathAttribute>();
        for (var i = 0; i < Nodes.Count; i++)
        {
            var (name, conditions) = steps[i];
            if (!string.Equals(Nodes[i].Name, name, StringComparison.Ordinal))
                throw new InvalidOperationException(LocalizedStrings.XPathSettings_ReconfigureByXPath_Error);

            foreach (var attribute in Nodes[i].Attributes.Where(a => a.IsEnabled))
            {
                if (conditions.TryGetValue(attribute.Name, out var value) && value == attribute.Value)
                    continue;

                if (sameParents && i < Nodes.Count - 1)
                    throw new InvalidOperationException(LocalizedStrings.XPathSettings_NoSameParents_Error);

                differing.Add(attribute);
            }
        }

        foreach (var attribute in differing)
            attribute.IsEnabled = false;
    }

    /// <summary>
    /// The steps of a path as written by <see cref="XPath"/>: each name with its conditions by
    /// attribute name (a bare [n] is a position).
    /// </summary>
    private static List<(string Name, Dictionary<string, string> Conditions)> ParseSteps(string xpath)
    {
        var steps = new List<(string, Dictionary<string, string>)>();
        var i = 0;
        while (i < xpath.Length)
        {
            if (xpath[i] == '/')
            {
                i++;
                continue;
            }

            var start = i;
            while (i < xpath.Length && xpath[i] != '/' && xpath[i] != '[')
                i++;

            var name = xpath[start..i].Trim();
            var conditions = new Dictionary<string, string>();
            while (i < xpath.Length && xpath[i] == '[')
            {
                var end = IndexOutsideQuotes(xpath, i + 1, "]");
                foreach (var condition in SplitOutsideQuotes(xpath[(i + 1)..end], " and "))
                {
                    var equals = IndexOutsideQuotes(condition, 0, "=");
                    if (equals == condition.Length)
                    {
                        conditions[XPathAttribute.PositionName] = condition.Trim();
                        continue;
                    }

                    var key = condition[..equals].Trim().TrimStart('@');
                    var value = condition[(equals + 1)..].Trim();
                    conditions[key] = value.Length >= 2 && (value[0] is '\'' or '"' or '{') ? value[1..^1] : value;
                }

                i = end + 1;
            }

            steps.Add((name, conditions));
        }

        return steps;
    }

    private static int IndexOutsideQuotes(string text, int start, string token)
    {
        char? quote = null;
        for (var i = start; i < text.Length; i++)
        {
            if (quote is null && string.CompareOrdinal(text, i, token, 0, token.Length) == 0)
                return i;

            if (quote is null && text[i] is '\'' or '"')
                quote = text[i];
            else if (quote == text[i])
                quote = null;
        }

        return text.Length;
    }

    private static IEnumerable<string> SplitOutsideQuotes(string text, string separator)
    {
        var start = 0;
        while (start <= text.Length)
        {
            var end = IndexOutsideQuotes(text, start, separator);
            yield return text[start..end];
            start = end + separator.Length;
        }
    }

    private void OnNodesChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (XPathNode node in e.OldItems ?? Array.Empty<XPathNode>())
            node.PropertyChanged -= OnNodeChanged;
        foreach (XPathNode node in e.NewItems ?? Array.Empty<XPathNode>())
            node.PropertyChanged += OnNodeChanged;

        OnNodeChanged(this, new PropertyChangedEventArgs(nameof(Nodes)));
    }

    private void OnNodeChanged(object? sender, PropertyChangedEventArgs e) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(XPath)));
}
