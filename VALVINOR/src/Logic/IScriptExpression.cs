namespace VALVINOR.Logic;

/// <summary>
/// An expression of a script, compiled before it runs.
/// </summary>
public interface IScriptExpression
{
	string Expression { get; }
}
