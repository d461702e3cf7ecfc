/*
 * Step of an XPath kept as observable parts: a name, an enabled flag and a collection of
 * attributes, each watched for changes. Any change to the name, to the set of attributes or to an
 * attribute's own properties raises a change of the computed XPath. A bound editor can therefore
 * show the step as it is edited.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace BR.XPath;

/// <summary>
/// One step of an XPath: the element's name and the conditions on it. A disabled node is left
/// out of the path (it becomes a // gap).
/// </summary>
public class XPathNode : INotifyPropertyChanged
{
    private string _name = string.Empty;
    private bool _isEnabled = true;
    private ObservableCollection<XPathAttribute> _attributes = new();

    /// <summary>
    /// Parameterless constructor for the XML serializer. It hooks the collection so that attributes
    /// added later are watched.
    /// </summary>
    public XPathNode()
    {
        _attributes.CollectionChanged += OnAttributesChanged;
    }

    /// <summary>
    /// Adds through the collection, so OnAttributesChanged subscribes each given attribute and none
    /// is missed.
    /// </summary>
    public XPathNode(string name, IEnumerable<XPathAttribute> attributes) : this()
    {
        _name = name;
        foreach (var attribute in attributes)
            _attributes.Add(attribute);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChanged();
            // The XPath text starts with Name, so it changes as well.
            OnPropertyChanged(nameof(XPath));
        }
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            _isEnabled = value;
            // XPath does not read IsEnabled, so only this property is announced.
            OnPropertyChanged();
        }
    }

    public ObservableCollection<XPathAttribute> Attributes
    {
        get => _attributes;
        set
        {
            // Handlers move from the old collection and its items to the new one, so edits to a
            // replaced collection no longer raise changes here.
            _attributes.CollectionChanged -= OnAttributesChanged;
            foreach (var attribute in _attributes)
                attribute.PropertyChanged -= OnAttributeChanged;

            _attributes = value;
            _attributes.CollectionChanged += OnAttributesChanged;
            foreach (var attribute in _attributes)
                attribute.PropertyChanged += OnAttributeChanged;

            OnPropertyChanged();
            OnPropertyChanged(nameof(XPath));
        }
    }

    /// <summary>
    /// The step: name[condition and condition] with the enabled attributes.
    /// </summary>
    [XmlIgnore]
    public string XPath
    {
        get
        {
            // Only enabled attributes count. With predicates p and q the step is name[p and q],
            // with one it is name[p], and with none it is the bare name without empty brackets.
            var predicates = Attributes.Where(a => a.IsEnabled).Select(a => a.ToPredicate()).ToList();
            return predicates.Count == 0 ? Name : $"{Name}[{string.Join(" and ", predicates)}]";
        }
    }

    private void OnAttributesChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // OldItems is null for an add and NewItems is null for a remove, so each side falls back
        // to an empty array.
        foreach (XPathAttribute attribute in e.OldItems ?? Array.Empty<XPathAttribute>())
            attribute.PropertyChanged -= OnAttributeChanged;
        foreach (XPathAttribute attribute in e.NewItems ?? Array.Empty<XPathAttribute>())
            attribute.PropertyChanged += OnAttributeChanged;

        OnPropertyChanged(nameof(XPath));
    }

    private void OnAttributeChanged(object? sender, PropertyChangedEventArgs e) => OnPropertyChanged(nameof(XPath));

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
