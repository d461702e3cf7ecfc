// Stand-in for ReactiveUI.Fody.Helpers (not served by any registry): written from its callers.
using System.Linq.Expressions;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers;

public static class ObservableAsPropertyExtensions
{
    /// <summary>
    /// Feeds an [ObservableAsProperty] get-only auto-property from the observable: each value is
    /// written to the property's backing field and raised as a change of the property.
    /// </summary>
    public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(
        this IObservable<TRet> item,
        TObj source,
        Expression<Func<TObj, TRet>> property)
        where TObj : ReactiveObject
    {
        var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
        var name = ((MemberExpression)body).Member.Name;
        var field = FindBackingField(typeof(TObj), name)
                    ?? throw new InvalidOperationException($"{typeof(TObj).Name}.{name} is not an auto-property.");

        return new ObservableAsPropertyHelper<TRet>(
            item,
            value =>
            {
                field.SetValue(source, value);
                source.RaisePropertyChanged(name);
            },
            _ => source.RaisePropertyChanging(name),
            getInitialValue: null,
            scheduler: RxApp.MainThreadScheduler);
    }

    private static FieldInfo? FindBackingField(Type? type, string propertyName)
    {
        for (; type is not null; type = type.BaseType)
        {
            var field = type.GetField($"<{propertyName}>k__BackingField",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field is not null)
            {
                return field;
            }
        }

        return null;
    }
}
