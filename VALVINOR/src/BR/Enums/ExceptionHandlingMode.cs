namespace BR.Enums;

/// <summary>
/// What happens when a step's activity throws.
/// </summary>
public enum ExceptionHandlingMode
{
	/// <summary>The exception goes on to the enclosing steps.</summary>
	Propagate,
	/// <summary>The exception is logged and the script goes on.</summary>
	Ignore,
	/// <summary>The step is run again, up to its RetryCount.</summary>
	RetryNumberOfTimes
}
