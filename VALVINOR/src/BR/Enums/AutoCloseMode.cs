namespace BR.Enums;

/// <summary>
/// When the objects a step opens (HaveObjectsToClose) are closed for it.
/// </summary>
public enum AutoCloseMode
{
	/// <summary>Left open.</summary>
	None,
	/// <summary>Closed when the script ends.</summary>
	OnScriptEnd,
	/// <summary>Closed when the script ends or fails.</summary>
	Always
}
