/*
 * Describes a step that has no activity behind it. It keeps only a serialized activity full name,
 * shown in its title. It exposes no properties and throws NotSupportedException on any setting
 * change. It always reports errors and counts as unresolved.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using BR.Enums;
using VALVINOR.Logic.Steps;
using BR.Properties;

namespace VALVINOR.Logic;

[DataContract(Name = "UnresolvedStep")]
public class UnresolvedStep : AbstractStep
{
	[DataMember]
	private string _activityFullName;

	private AbstractStep _parent;

	public override string Title
	{
		get
		{
			// For the name "A.B" the title is the localized label, a space, then "(A.B)". A null
			// or empty name leaves the label followed by a trailing space.
			string nameSuffix = (string.IsNullOrEmpty(_activityFullName) ? string.Empty : ("(" + _activityFullName + ")"));
			return LocalizedStrings.UnresolvedStep_NameActivity + " " + nameSuffix;
		}
	}

	public override IReadOnlyList<Property> Properties => Array.Empty<Property>();

	public override void SetSettingValue(string settingName, object value, bool globalEvent = true)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Backed by its own field; the notification is raised only when a different parent is
	/// assigned.
	/// </summary>
	public override AbstractStep Parent
	{
		get
		{
			return _parent;
		}
		protected set
		{
			if (!object.Equals(_parent, value))
			{
				_parent = value;
				RaisePropertyChanged("Parent");
			}
		}
	}

	public override bool HaveErrors => true;

	public override bool IsSelfOrAnyNestedChildUnresolved => true;
}
