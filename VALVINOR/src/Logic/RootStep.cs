using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALVINOR.Core;

namespace VALVINOR.Logic;

/// <summary>
/// The root of a script's steps (its Logic): a container without activity, settings or
/// properties, which raises the RootStepManipulationEvent for the whole tree.
/// </summary>
[DataContract(Name = "RootStep")]
public sealed class RootStep : AbstractStep
{
	public override IReadOnlyList<Property> Properties => Array.Empty<Property>();

	public override bool IsExecutable => false;

	public override bool CanHasChilds => true;

	public override bool CanBeDeleted => false;

	public override bool IsDragable => false;

	public override void SetSettingValue(string settingName, object value, bool globalEvent = true)
	{
		throw new NotSupportedException();
	}
}
