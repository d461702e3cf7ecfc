/*
 * Event payload pairing a script parameter with the name of its changed property; only this
 * assembly can construct it.
 */
using System;
using VALVINOR.Core;
using BR.XPath;

namespace VALVINOR.Logic.Steps;

public class ScriptParamsManipulationEventArgs : EventArgs
{
	public readonly Parameter ScriptParameter;

	public readonly string PropertyName;

	internal ScriptParamsManipulationEventArgs(Parameter scriptParameter, string propertyName)
	{
		ScriptParameter = scriptParameter;
		PropertyName = propertyName;
	}
}
