using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace BR.Master.FormModels;

/// <summary>
/// A form: its fields in the order the user fills them in.
/// </summary>
[DataContract]
public class FormFieldModel
{
    [DataMember]
    public ObservableCollection<FormField> Fields { get; set; } = new();

    public override string ToString() => $"{Fields.Count} field(s)";
}

/// <summary>
/// One field of a form: the variable it fills, its label, and the expression of its default.
/// </summary>
[DataContract]
public class FormField
{
    [DataMember]
    public string Name { get; set; } = string.Empty;

    [DataMember]
    public string Label { get; set; } = string.Empty;

    [DataMember]
    public string DefaultValueExpression { get; set; } = string.Empty;
}
