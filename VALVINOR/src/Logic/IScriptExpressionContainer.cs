using System.Collections.Generic;

namespace VALVINOR.Logic;

/// <summary>
/// An object that holds script expressions.
/// </summary>
public interface IScriptExpressionContainer
{
	IEnumerable<IScriptExpression> Expressions { get; }
}
