namespace VALVINOR.Logic;

/// <summary>
/// How a step property is given: as a value, or as an expression computed at run time.
/// </summary>
public enum StepPropertyValueDataType
{
	Values,
	Expression
}
