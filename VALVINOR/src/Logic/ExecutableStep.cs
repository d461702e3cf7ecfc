/*
 * Wraps a cloned activity as an executable step in the step tree. Most display and structural
 * properties forward to that activity, so replacing it re-announces all of them. Per-step settings
 * (enable status, text, exception handling mode, retry count and auto-close mode) are written
 * through SetSettingValue. That method records the old value, stores the new one, and raises a
 * root manipulation event before property notifications. The activity is persisted only by full
 * name, which is resolved and cloned on load, and Prepare re-resolves it the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Activity = VALVINOR.Core.Activity;
using System.Linq;
using System.Runtime.Serialization;
using VALVINOR.BaseActivities;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using BR.Enums;
using VALVINOR.Logic.Steps;
using VALVINOR.Logic.Steps.Events;
using BR.Properties;

namespace VALVINOR.Logic;

[DataContract(Name = "ExecutedStep")]
[DebuggerDisplay("{Activity.Name,nq}, {Title}")]
public partial class ExecutableStep : AbstractStep
{
	/// <summary>
	/// Not persisted; it guards Dispose against running twice.
	/// </summary>
	[IgnoreDataMember]
	private bool _disposed;

	private Activity _activity;

	/// <summary>
	/// These backing fields are written only inside SetSettingValue, so every change yields a
	/// manipulation event with its old value.
	/// </summary>
	private int _retryCount;

	private ExceptionHandlingMode _exceptionHandlingMode;

	private AutoCloseMode _autoCloseMode;

	/// <summary>
	/// The activity object itself is not serialized; when this name is set on load, the setter
	/// looks it up through ActivityManager and keeps a clone, so each step owns its own activity
	/// instance.
	/// </summary>
	[DataMember]
	private string _activityFullName
	{
		get
		{
			return Activity?.FullName;
		}
		set
		{
			if (!string.Equals(_activityFullName, value, StringComparison.Ordinal))
			{
				Activity = (ActivityManager.FindActivity(value).Clone() as Activity);
				RaisePropertyChanged("_activityFullName");
			}
		}
	}

	protected internal Activity Activity
	{
		get
		{
			return _activity;
		}
		protected set
		{
			// Assigning an equal activity is a no-op. Otherwise every property that reads from the
			// activity is announced, so bound views re-read them all.
			if (!object.Equals(_activity, value))
			{
				_activity = value;
				RaisePropertyChanged("_activityFullName");
				RaisePropertyChanged("ActivityName");
				RaisePropertyChanged("ActivityType");
				RaisePropertyChanged("GoToTargetId");
				RaisePropertyChanged("ActivityScreenName");
				RaisePropertyChanged("Title");
				RaisePropertyChanged("Representation");
				RaisePropertyChanged("Properties");
				RaisePropertyChanged("ParametersOptions");
				RaisePropertyChanged("StepOptions");
				RaisePropertyChanged("IsLoop");
				RaisePropertyChanged("IsManager");
				RaisePropertyChanged("IsDisplayedAsTree");
				RaisePropertyChanged("IsTryCatch");
				RaisePropertyChanged("Icon");
				RaisePropertyChanged("TipText");
				RaisePropertyChanged("TipTitle");
				RaisePropertyChanged("ExpanderEnable");
				RaisePropertyChanged("PageAdress");
				RaisePropertyChanged("ImageData");
				RaisePropertyChanged("ImageKind");
				RaisePropertyChanged("CanHasChilds");
				RaisePropertyChanged("IsGptAssisted");
				RaisePropertyChanged("HaveObjectsToClose");
				RaisePropertyChanged("AllowedChildren");
				RaisePropertyChanged("AllowedParents");
				RaisePropertyChanged("AllowedPrecedingSiblings");
				RaisePropertyChanged("AllowedSubsequentSiblings");
				RaisePropertyChanged("CanBeDeleted");
				RaisePropertyChanged("IsDragable");
				RaisePropertyChanged("AllowsExceptionHandling");
				RaisePropertyChanged("Activity");
			}
		}
	}

	internal string ActivityName => Activity.Name;

	public Type ActivityType => Activity.GetType();

	public string ActivityScreenName => Activity.ScreenName;

	/// <summary>
	/// Falls back to the activity's screen name when Text is null or whitespace. For example, Text
	/// "" on a deprecated activity with screen name "Click" yields "Click (" plus the localized
	/// deprecated word plus ")".
	/// </summary>
	public override string Title
	{
		get
		{
			string text = (string.IsNullOrWhiteSpace(Text) ? Activity.ScreenName : Text);
			if (!Activity.Deprecated)
			{
				return text;
			}
			return text + " (" + LocalizedStrings.ExecutableStep_Deprecated + ")";
		}
	}

	public override string Representation => Activity.GetRepresentation(base.SelectedOptionId);

	public override IReadOnlyList<Property> Properties => Activity.Properties;

	public override List<string> ParametersOptions => Activity.OptionList.ToList();

	/// <summary>
	/// Pairs option names with descriptions by position. When descriptions are absent, empty or not
	/// an ICollection, an array of nulls of the option count is used, so each option gets a null
	/// description. Zip stops at the shorter list: 3 options with 2 descriptions give 2
	/// StepOptions.
	/// </summary>
	public override List<StepOption> StepOptions
	{
		get
		{
			IReadOnlyList<string> optionList = Activity.OptionList;
			ICollection<string> descriptions = Activity.OptionsDescriptions as ICollection<string>;
			if (descriptions == null || descriptions.Count <= 0)
			{
				descriptions = new string[Activity.OptionList.Count];
			}
			return optionList.Zip(descriptions, (string optionName, string optionDescription) => new StepOption(optionName, optionDescription)).ToList();
		}
	}

	public override bool CanHaveBreakPoint => true;

	public override bool IsLoop => Activity.IsLoop;

	public override bool IsManager => Activity.IsManager;

	public override bool IsTryCatch => Activity is TryCatch;

	public override Uri Icon => Activity.Icon;

	public string TipText => Activity.Description;

	public string TipTitle
	{
		get
		{
			if (!Activity.Deprecated)
			{
				return Activity.ScreenName;
			}
			return Activity.ScreenName + " (" + LocalizedStrings.ExecutableStep_Deprecated + ")";
		}
	}

	/// <summary>
	/// True when the description has at least one character.
	/// </summary>
	public bool ExpanderEnable => Activity.Description.Any();

	public string PageAdress => Activity.PageAdress;

	public override byte[] ImageData => Activity.ImageData;

	public ImageKind ImageKind => Activity.ImageKind;

	public override bool CanHasChilds => Activity.CanHasChilds;

	public override bool IsGptAssisted => Activity.IsGptAssisted;

	public override bool HaveObjectsToClose => Activity.HaveObjectsToClose;

	public override ReadOnlyCollection<Type> AllowedChildren => Activity.AllowedChildren;

	public override ReadOnlyCollection<Type> AllowedParents => Activity.AllowedParents;

	public override ReadOnlyCollection<Type> AllowedPrecedingSiblings => Activity.AllowedPrecedingSiblings;

	public override ReadOnlyCollection<Type> AllowedSubsequentSiblings => Activity.AllowedSubsequentSiblings;

	/// <summary>
	/// Activities flagged NotForUser can be neither deleted nor dragged.
	/// </summary>
	public override bool CanBeDeleted => !Activity.NotForUser;

	public override bool IsDragable => !Activity.NotForUser;

	/// <summary>
	/// Manager activities always display as a tree; others follow the activity's own flag.
	/// </summary>
	public override bool IsDisplayedAsTree => IsManager || Activity.IsDisplayedAsTree;

	/// <summary>
	/// Defined only for GoToBase activities; it reads the first input value whose property is a
	/// go-to target selector.
	/// </summary>
	public override string GoToTargetId
	{
		get
		{
			if (!ActivityType.IsAssignableTo(typeof(GoToBase)))
			{
				return null;
			}
			StepPropertyValue stepPropertyValue = InPropertyValues.FirstOrDefault((StepPropertyValue x) => x.Property.IsGoToTargetSelector);
			if (stepPropertyValue == null)
			{
				return null;
			}
			// A value held as an expression is rewritten in place: the first GUID-shaped substring
			// becomes the value and the expression is cleared, so later reads return Value
			// directly. If nothing matches, the stored value becomes an empty string.
			if (stepPropertyValue.DataType == StepPropertyValueDataType.Values && stepPropertyValue.Expression != null)
			{
				string value = GuidRegex().Match(stepPropertyValue.Expression).Value;
				stepPropertyValue.Expression = null;
				stepPropertyValue.Value = value;
			}
			return (string)stepPropertyValue.Value;
		}
	}

	/// <summary>
	/// Steps start enabled with empty text.
	/// </summary>
	private bool _enableStatus = true;

	private string _text = "";

	[DataMember(IsRequired = false)]
	public bool EnableStatus
	{
		get
		{
			return _enableStatus;
		}
		set
		{
			if (_enableStatus != value)
			{
				SetSettingValue("EnableStatus", value);
				RaisePropertyChanged("IsEffectivelyEnabled");
				RaisePropertyChanged("EnableStatus");
			}
		}
	}

	public override AbstractStep Parent => base.Parent;

	/// <summary>
	/// A step counts as disabled if its own flag is off or if any chain of ExecutableStep ancestors
	/// contains a disabled one. The recursion stops at the first parent that is not an
	/// ExecutableStep. For example, an enabled child under a disabled parent yields false.
	/// </summary>
	[IgnoreDataMember]
	public bool IsEffectivelyEnabled
	{
		get
		{
			if (!EnableStatus)
			{
				return false;
			}
			if (Parent is ExecutableStep { IsEffectivelyEnabled: false })
			{
				return false;
			}
			return true;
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
			if (!string.Equals(_text, value, StringComparison.Ordinal))
			{
				SetSettingValue("Text", value);
				RaisePropertyChanged("Title");
				RaisePropertyChanged("Text");
			}
		}
	}

	/// <summary>
	/// An unknown setting name throws ArgumentOutOfRangeException before any state or event
	/// changes. The value must unbox to the setting's type or the cast throws. The manipulation
	/// event fires only after the field is updated, carrying both the old and new values.
	/// </summary>
	public override void SetSettingValue(string settingName, object value, bool globalEvent = true)
	{
		SettingPropertyChangeEventArgs settingPropertyChangeEventArgs = new SettingPropertyChangeEventArgs
		{
			Step = this,
			SettingName = settingName,
			NewSettingValue = value,
			IsGlobalEvent = globalEvent
		};
		switch (settingName)
		{
		case "EnableStatus":
			settingPropertyChangeEventArgs.OldSettingValue = _enableStatus;
			_enableStatus = (bool)value;
			RaisePropertyChanged("IsEffectivelyEnabled");
			break;
		case "Text":
			settingPropertyChangeEventArgs.OldSettingValue = _text;
			_text = (string)value;
			break;
		case "ExceptionHandlingMode":
			settingPropertyChangeEventArgs.OldSettingValue = _exceptionHandlingMode;
			_exceptionHandlingMode = (ExceptionHandlingMode)value;
			// RetryCount's getter depends on ExceptionHandlingMode, so its binding is refreshed
			// here.
			RaisePropertyChanged("RetryCount");
			break;
		case "RetryCount":
			settingPropertyChangeEventArgs.OldSettingValue = _retryCount;
			_retryCount = (int)value;
			break;
		case "AutoCloseMode":
			settingPropertyChangeEventArgs.OldSettingValue = _autoCloseMode;
			_autoCloseMode = (AutoCloseMode)value;
			RaisePropertyChanged("RetryCount");
			break;
		default:
			throw new ArgumentOutOfRangeException("settingName");
		}
		RaiseRootStepManipulationEvent(this, settingPropertyChangeEventArgs);
		RaisePropertyChanged("Title");
		RaisePropertyChanged(settingName);
	}

	public bool AllowsExceptionHandling => Activity.AllowsExceptionHandling;

	[DataMember(IsRequired = false)]
	public ExceptionHandlingMode ExceptionHandlingMode
	{
		get
		{
			return _exceptionHandlingMode;
		}
		set
		{
			if (_exceptionHandlingMode != value)
			{
				SetSettingValue("ExceptionHandlingMode", value);
				RaisePropertyChanged("RetryCount");
				RaisePropertyChanged("ExceptionHandlingMode");
			}
		}
	}

	/// <summary>
	/// Reads -1 unless the mode is RetryNumberOfTimes. The setter compares against the stored
	/// count, not the getter, and clamps to at least 1: setting 0 over a stored 3 stores 1.
	/// </summary>
	[DataMember(IsRequired = false)]
	public int RetryCount
	{
		get
		{
			if (ExceptionHandlingMode != ExceptionHandlingMode.RetryNumberOfTimes)
			{
				return -1;
			}
			return _retryCount;
		}
		set
		{
			if (_retryCount != value)
			{
				SetSettingValue("RetryCount", Math.Max(1, value));
				RaisePropertyChanged("RetryCount");
			}
		}
	}

	[DataMember(IsRequired = false)]
	public AutoCloseMode AutoCloseMode
	{
		get
		{
			return _autoCloseMode;
		}
		set
		{
			if (_autoCloseMode != value)
			{
				SetSettingValue("AutoCloseMode", value);
				RaisePropertyChanged("AutoCloseMode");
			}
		}
	}

	internal ExecutableStep(Type activityType)
		: this(ActivityManager.FindActivity(activityType))
	{
	}

	internal ExecutableStep(string activityTypeFullName)
		: this(ActivityManager.FindActivity(activityTypeFullName))
	{
	}

	/// <summary>
	/// ExceptionHandlingMode and RetryCount are given their starting values first. The activity
	/// must be cloned in before ParametersOptions and Properties are read, because both forward to
	/// it. A default option is selected only when the activity has options. Property values are
	/// then rebuilt, one per activity property, and finally the declared child steps are appended.
	/// </summary>
	internal ExecutableStep(Activity activity)
	{
		ExceptionHandlingMode = ExceptionHandlingMode.Propagate;
		RetryCount = 1;
		Activity = activity.Clone() as Activity;
		if (ParametersOptions.Count != 0)
		{
			base.SelectedOptionId = Activity.DefaultOptionIndex;
		}
		base.PropertyValues.Clear();
		foreach (Property property in Properties)
		{
			base.PropertyValues.Add(BuildDefaultStepPropertyValue(property));
		}
		AddChildSteps();
	}

	/// <summary>
	/// Replaces the current clone with a fresh one resolved by full name before the base
	/// preparation, discarding any state held in the previous clone.
	/// </summary>
	internal override void Prepare()
	{
		Activity = ActivityManager.FindActivity(Activity.FullName).Clone() as Activity;
		base.Prepare();
	}

	/// <summary>
	/// Adds one child step per type in Activity.Childs. Going through StepFactory means a Comment
	/// type becomes a CommentStep.
	/// </summary>
	protected void AddChildSteps()
	{
		foreach (Type child in Activity.Childs)
		{
			UnSafeAdd(new AbstractStep[1] { StepFactory.Create(child) });
		}
	}

	/// <summary>
	/// Reads the current value of the same-named public property from the cloned activity by
	/// reflection, so every Property name must match a property on the activity type. Output
	/// properties get an empty expression instead of a value.
	/// </summary>
	protected override StepPropertyValue BuildDefaultStepPropertyValue(Property property)
	{
		object value = ActivityType.GetProperty(property.Name).GetValue(Activity);
		StepPropertyValue stepPropertyValue = new StepPropertyValue(property);
		if (property.IsOut)
		{
			stepPropertyValue.Expression = "";
		}
		else
		{
			stepPropertyValue.Value = value;
		}
		return stepPropertyValue;
	}

	/// <summary>
	/// Repeat calls return at once. When disposing, it stops relaying the parent's enable changes.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (_disposed)
		{
			return;
		}
		base.Dispose(disposing);
		if (disposing)
		{
			if (Parent is ExecutableStep step)
			{
				SubscribeToParentEvents(step, subscribe: false);
			}
		}
		_disposed = true;
	}

	/// <summary>
	/// Normalizes the retry count after load. With a non-retry mode the getter gives -1, Max makes
	/// it 1, and a stored 0 becomes 1; a retry mode with a stored 3 stays 3.
	/// </summary>
	[OnDeserialized]
	private void OnDeserialized(StreamingContext c)
	{
		RetryCount = Math.Max(1, RetryCount);
	}

	/// <summary>
	/// Relays the parent's IsEffectivelyEnabled notification as this step's own, since this step's
	/// value depends on the parent's. Passing false removes the relay.
	/// </summary>
	private void SubscribeToParentEvents(ExecutableStep step, bool subscribe)
	{
		void ParentStepPropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsEffectivelyEnabled")
			{
				RaisePropertyChanged("IsEffectivelyEnabled");
			}
		}
		if (subscribe)
		{
			step.PropertyChanged += ParentStepPropertyChangedHandler;
			return;
		}
		step.PropertyChanged -= ParentStepPropertyChangedHandler;
	}

	/// <summary>
	/// Matches five hex groups of 8-4-4-4-12 digits separated by hyphens, with optional surrounding
	/// braces.
	/// </summary>
	[System.Text.RegularExpressions.GeneratedRegex("(\\{){0,1}[0-9a-fA-F]{8}\\-[0-9a-fA-F]{4}\\-[0-9a-fA-F]{4}\\-[0-9a-fA-F]{4}\\-[0-9a-fA-F]{12}(\\}){0,1}")]
	private static partial global::System.Text.RegularExpressions.Regex GuidRegex();
}
