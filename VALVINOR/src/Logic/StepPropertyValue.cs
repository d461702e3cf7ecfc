using System.Runtime.Serialization;
using VALVINOR.Core;
using BR.XPath;

namespace VALVINOR.Logic;

/// <summary>
/// The value a step gives one property of its activity: a value, or an expression. Only the
/// property's name is saved; the step joins the Property again on load.
/// </summary>
[DataContract]
public class StepPropertyValue : PropertyChangedCatcher
{
	private object _value;

	private string _expression;

	private StepPropertyValueDataType? _dataType;

	private XPathSettings _xPathSettings;

	public StepPropertyValue(Property property)
	{
		Property = property;
		PropertyName = property?.Name;
	}

	public Property Property { get; internal set; }

	[DataMember]
	public string PropertyName { get; private set; }

	[DataMember]
	public object Value
	{
		get
		{
			return _value;
		}
		set
		{
			if (!object.Equals(_value, value))
			{
				_value = value;
				RaisePropertyChanged("Value");
			}
		}
	}

	/// <summary>
	/// Null when the property is given as a value.
	/// </summary>
	[DataMember]
	public string Expression
	{
		get
		{
			return _expression;
		}
		set
		{
			if (_expression != value)
			{
				_expression = value;
				RaisePropertyChanged("Expression");
			}
		}
	}

	/// <summary>
	/// Null until the editor chooses one.
	/// </summary>
	[DataMember(IsRequired = false)]
	public StepPropertyValueDataType? DataType
	{
		get
		{
			return _dataType;
		}
		set
		{
			if (_dataType != value)
			{
				_dataType = value;
				RaisePropertyChanged("DataType");
			}
		}
	}

	/// <summary>
	/// The element selector of a property given by XPath; null otherwise and then not written.
	/// </summary>
	[DataMember(IsRequired = false, EmitDefaultValue = false)]
	public XPathSettings XPathSettings
	{
		get
		{
			return _xPathSettings;
		}
		set
		{
			if (!object.Equals(_xPathSettings, value))
			{
				_xPathSettings = value;
				RaisePropertyChanged("XPathSettings");
			}
		}
	}
}
