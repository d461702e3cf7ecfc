/*
 * Models a comment entry in the step tree that is never executed. It allows no breakpoint and
 * exposes no properties. It carries only a collapsed flag and a text, and both are persisted
 * through data-contract serialization. Writes to Text go through SetSettingValue, which stores the
 * value in the private backing property and raises a root manipulation event with the old and new
 * text before property-change notifications.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using BR.Properties;
using VALVINOR.Core;
using VALVINOR.Logic.Steps;

namespace VALVINOR.Logic;

[DataContract(Name = "CommentStep")]
[DebuggerDisplay("{Text,nq}")]
public class CommentStep : AbstractStep
{
	public override bool CanHaveBreakPoint
	{
		get
		{
			return false;
		}
	}

	public override IReadOnlyList<Property> Properties
	{
		get
		{
			return new List<Property>().AsReadOnly();
		}
	}

	public override bool IsExecutable => false;

	[DataMember(IsRequired = false)]
	public bool IsCollapsed
	{
		get
		{
			return _isCollapsed;
		}
		set
		{
			if (_isCollapsed != value)
			{
				_isCollapsed = value;
				RaisePropertyChanged("IsCollapsed");
			}
		}
	}

	private bool _isCollapsed;

	/// <summary>
	/// A new comment starts with the localized default text rather than an empty string.
	/// </summary>
	private string _textValue = LocalizedStrings.CommentStep_Text_DefaultValue;

	/// <summary>
	/// Compared ordinally: assigning equal text raises nothing; a real change notifies both "Text"
	/// and "_text".
	/// </summary>
	private string _text
	{
		get
		{
			return _textValue;
		}
		set
		{
			if (!string.Equals(_textValue, value, StringComparison.Ordinal))
			{
				_textValue = value;
				RaisePropertyChanged("Text");
				RaisePropertyChanged("_text");
			}
		}
	}

	[DataMember(IsRequired = false)]
	public string Text
	{
		get
		{
			return _text;
		}
		set
		{
			// An equal assignment is a no-op, so no manipulation event is raised for it.
			if (!string.Equals(Text, value, StringComparison.Ordinal))
			{
				SetSettingValue("Text", value);
				RaisePropertyChanged("Text");
			}
		}
	}

	/// <summary>
	/// Only "Text" is stored and reported as a manipulation; any other setting name just raises
	/// PropertyChanged under that name. The value must be a string or null, or the cast throws.
	/// </summary>
	public override void SetSettingValue(string settingName, object value, bool withEvent = true)
	{
		if (settingName == "Text")
		{
			string oldText = _text;
			_text = (string)value;
			SettingPropertyChangeEventArgs e = new SettingPropertyChangeEventArgs
			{
				Step = this,
				SettingName = "Text",
				OldSettingValue = oldText,
				NewSettingValue = value,
				IsGlobalEvent = withEvent
			};
			RaiseRootStepManipulationEvent(this, e);
		}
		RaisePropertyChanged(settingName);
	}
}
