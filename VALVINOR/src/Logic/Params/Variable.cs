/*
 * Holds one script variable: its name, description, default-value expression, current value and
 * type. It raises property-change notifications so that bound views refresh. Each setter does
 * nothing when the new value equals the stored one. A change of Type also notifies
 * TypeRepresentation and TypeString. Two observable error lists drive HaveNameErrors,
 * NameErrorString and their default-value counterparts through CollectionChanged handlers, which
 * are attached in the constructor and setters and detached in Dispose. Serialization stores Name,
 * Description, DefaultValueExpression and the type's full name, but not Value or ContainerGuid.
 */
namespace VALVINOR.Logic.Params;

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using VALVINOR.Core;

/// <summary>
/// Only DataMember members are written, including the private TypeString, so a saved variable keeps
/// its type as a string.
/// </summary>
[DataContract]
public class Variable : PropertyChangedCatcher, IDisposable, IScriptVariable
{
    /// <summary>
    /// Not a DataMember, so the runtime value is not saved; only DefaultValueExpression is.
    /// </summary>
    private object? _value;

    private string? name;
    private string? description;
    private string? defaultValueExpression;
    /// <summary>
    /// Starts as object and stays so until a non-null Value or a TypeString is set.
    /// </summary>
    private Type type = typeof(object);
    private string? containerGuid;
    private ObservableCollection<string> nameErrors = new();
    private ObservableCollection<string> defaultValueErrors = new();

    public Variable()
    {
        // The fields start null, so each of these setter calls counts as a change and raises
        // PropertyChanged.
        Name = "NewVariable";

        // These subscribe to the field-initialized lists; a later assignment of a new list moves
        // the subscription in the setter.
        NameErrors.CollectionChanged += NameErrors_CollectionChanged;
        DefaultValueErrors.CollectionChanged += DefaultValueErrors_CollectionChanged;

        Description = string.Empty;
        DefaultValueExpression = string.Empty;
    }

    [DataMember]
    public string Name
    {
        get => name!;
        set
        {
            // The comparison is ordinal and case-sensitive, so renaming "x" to "X" counts as a
            // change and notifies.
            if (string.Equals(name, value, StringComparison.Ordinal))
                return;

            name = value;
            RaisePropertyChanged();
        }
    }

    [DataMember]
    public string? Description
    {
        get => description!;
        set
        {
            if (string.Equals(description, value, StringComparison.Ordinal))
                return;

            description = value;
            RaisePropertyChanged();
        }
    }

    public object? Value
    {
        get => _value;
        set
        {
            // object.Equals compares boxed values by value: 5 then 5 gives no notification, but 5
            // then 5L does, because Int32 and Int64 are never equal.
            if (Equals(_value, value))
                return;
            _value = value;
            RaisePropertyChanged();
            // Type follows the runtime type of the value, e.g. assigning 5 makes Type Int32; null
            // has none, so the type stays.
            Type = _value?.GetType() ?? Type;
        }
    }

    [DataMember]
    public string? DefaultValueExpression
    {
        get => defaultValueExpression;
        set
        {
            if (string.Equals(defaultValueExpression, value, StringComparison.Ordinal))
                return;

            defaultValueExpression = value;
            RaisePropertyChanged();
        }
    }

    public Type Type
    {
        get => type;
        set
        {
            // Type objects are compared by reference, which is unique per loaded type.
            if (type == value)
                return;

            type = value;
            RaisePropertyChanged(nameof(TypeRepresentation));
            RaisePropertyChanged(nameof(TypeString));
            RaisePropertyChanged();
        }
    }

    public string TypeRepresentation => Type.Representation();

    public string? ContainerGuid
    {
        get => containerGuid;
        set
        {
            if (string.Equals(containerGuid, value, StringComparison.Ordinal))
                return;

            containerGuid = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// False for an empty list, so an error appears only once a string is added.
    /// </summary>
    public bool HaveNameErrors => NameErrors?.Any() ?? false;
    public bool HaveDefaultValueErrors => DefaultValueErrors?.Any() ?? false;

    public ObservableCollection<string> NameErrors
    {
        get => nameErrors;
        set
        {
            // Reference comparison: reassigning the same list instance skips the re-subscription
            // and notifications.
            if (Equals(NameErrors, value))
                return;

            // The handler moves to the new collection, so its changes refresh the bindings.
            if (nameErrors is not null)
                nameErrors.CollectionChanged -= NameErrors_CollectionChanged;
            nameErrors = value;
            if (nameErrors is not null)
                nameErrors.CollectionChanged += NameErrors_CollectionChanged;

            RaisePropertyChanged(nameof(HaveNameErrors));
            RaisePropertyChanged(nameof(NameErrorString));
            RaisePropertyChanged();
        }
    }

    public ObservableCollection<string> DefaultValueErrors
    {
        get => defaultValueErrors;
        set
        {
            if (Equals(DefaultValueErrors, value))
                return;

            if (defaultValueErrors is not null)
                defaultValueErrors.CollectionChanged -= DefaultValueErrors_CollectionChanged;
            defaultValueErrors = value;
            if (defaultValueErrors is not null)
                defaultValueErrors.CollectionChanged += DefaultValueErrors_CollectionChanged;

            RaisePropertyChanged(nameof(HaveDefaultValueErrors));
            RaisePropertyChanged(nameof(DefaultValueErrorString));
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The type is persisted by full name and resolved back through TypeHelper.GetTypeByFullName
    /// when the variable is loaded.
    /// </summary>
    [DataMember]
    private string? TypeString
    {
        get => Type?.FullName;
        set
        {
            // The comparison is against the current type's FullName, so loading the name of the
            // type already set skips the lookup.
            if (string.Equals(TypeString, value, StringComparison.Ordinal))
                return;

            Type = value is null ? null : TypeHelper.GetTypeByFullName(value);
            RaisePropertyChanged();
        }
    }

    public string NameErrorString
    {
        get
        {
            // Each error gets its own line ending in a newline; an empty list gives an empty
            // string.
            var sb = new StringBuilder();

            foreach (string error in NameErrors)
                sb.AppendLine(error);

            return sb.ToString();
        }
    }

    public string DefaultValueErrorString
    {
        get
        {
            var sb = new StringBuilder();

            foreach (string error in DefaultValueErrors)
                sb.AppendLine(error);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Detaches only the handlers on the current lists and leaves their contents in place.
    /// </summary>
    public void Dispose()
    {
        NameErrors.CollectionChanged -= NameErrors_CollectionChanged;
        DefaultValueErrors.CollectionChanged -= DefaultValueErrors_CollectionChanged;
    }

    [OnDeserialized]
    internal void OnDeserialized(StreamingContext context)
    {
        // Fresh empty collections replace the null fields, so error lists never survive a save and
        // load. The setters notify the derived error properties and attach the handlers.
        NameErrors = new ObservableCollection<string>();
        DefaultValueErrors = new ObservableCollection<string>();
    }

    /// <summary>
    /// Both handlers ignore what changed and refresh the two derived properties on any add, remove
    /// or reset.
    /// </summary>
    internal void NameErrors_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(HaveNameErrors));
        RaisePropertyChanged(nameof(NameErrorString));
    }

    internal void DefaultValueErrors_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(HaveDefaultValueErrors));
        RaisePropertyChanged(nameof(DefaultValueErrorString));
    }
}
