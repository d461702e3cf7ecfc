namespace BR.Enums;

/// <summary>
/// What the element selector is started for.
/// </summary>
public enum ElementSelectorOptions
{
    Selector,
}
