using System;

namespace VALVINOR.Logic;

/// <summary>
/// A variable of a script: a name and the type of its value.
/// </summary>
public interface IScriptVariable
{
	string Name { get; }

	Type Type { get; }
}
