/*
 * Serializable script parameter. Its name, description, default value expression and required flag
 * raise a change notification through the base class, and only when the new value differs from the
 * old one.
 */
using System;
using System.Runtime.Serialization;
using VALVINOR.Core;

namespace VALVINOR.Logic;

/// <summary>
/// A parameter of a script, given by whoever runs the script.
/// </summary>
[DataContract]
public class Parameter : PropertyChangedCatcher
{
	private string _name = string.Empty;

	private string _description = string.Empty;

	private string _defaultValueExpression = string.Empty;

	private bool _isRequired;

	[DataMember]
	public string Name
	{
		get => _name;
		set
		{
			// The comparison is ordinal, so a change of case alone, such as run to Run, counts as
			// a change and is announced. Assigning the same text raises nothing.
			if (!string.Equals(_name, value, StringComparison.Ordinal))
			{
				_name = value;
				RaisePropertyChanged();
			}
		}
	}

	[DataMember]
	public string Description
	{
		get => _description;
		set
		{
			if (!string.Equals(_description, value, StringComparison.Ordinal))
			{
				_description = value;
				RaisePropertyChanged();
			}
		}
	}

	/// <summary>
	/// Used when the caller gives no value.
	/// </summary>
	[DataMember]
	public string DefaultValueExpression
	{
		get => _defaultValueExpression;
		set
		{
			if (!string.Equals(_defaultValueExpression, value, StringComparison.Ordinal))
			{
				_defaultValueExpression = value;
				RaisePropertyChanged();
			}
		}
	}

	[DataMember]
	public bool IsRequired
	{
		get => _isRequired;
		set
		{
			if (_isRequired != value)
			{
				_isRequired = value;
				RaisePropertyChanged();
			}
		}
	}
}
