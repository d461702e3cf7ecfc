// Stand-in for ReactiveUI.Fody.Helpers (not served by any registry): written from its callers.
namespace ReactiveUI.Fody.Helpers;

/// <summary>
/// Marks a get-only auto-property whose value ToPropertyEx feeds from an observable.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class ObservableAsPropertyAttribute : Attribute
{
}
