// Stand-in for ReactiveUI.Fody.Helpers (not served by any registry): written from its callers.
namespace ReactiveUI.Fody.Helpers;

/// <summary>
/// Marks an auto-property whose setter the ReactiveUI.Fody weaver rewrites to
/// RaiseAndSetIfChanged, so that setting it raises PropertyChanging and PropertyChanged.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class ReactiveAttribute : Attribute
{
}
