using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BR.XPath;

/// <summary>
/// One condition of an XPath step: an attribute's value, or the element's position among its
/// siblings of the same name (<see cref="PositionName"/>). A C# expression value is bound to a
/// script variable and goes into the XPath as {expression}, to be filled in when the script runs.
/// </summary>
public class XPathAttribute : INotifyPropertyChanged
{
    public const string PositionName = "position()";

    private string _name = string.Empty;
    private string _value = string.Empty;
    private bool _isEnabled = true;
    private bool _isCSharpExpression;

    public XPathAttribute()
    {
    }

    public XPathAttribute(string name, string value, bool isEnabled = true)
    {
        _name = name;
        _value = value;
        _isEnabled = isEnabled;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public string Name
    {
        get => _name;
        set => Set(ref _name, value);
    }

    public string Value
    {
        get => _value;
        set => Set(ref _value, value);
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => Set(ref _isEnabled, value);
    }

    public bool IsCSharpExpression
    {
        get => _isCSharpExpression;
        set => Set(ref _isCSharpExpression, value);
    }

    /// <summary>
    /// The condition as XPath: position()=2, @id='main' or @id={variable}.
    /// </summary>
    public string ToPredicate()
    {
        var value = IsCSharpExpression ? "{" + Value + "}"
            : Name == PositionName ? Value
            : Value.Contains('\'') ? "\"" + Value + "\"" : "'" + Value + "'";

        return (Name == PositionName ? Name : "@" + Name) + "=" + value;
    }

    private void Set<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return;

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
