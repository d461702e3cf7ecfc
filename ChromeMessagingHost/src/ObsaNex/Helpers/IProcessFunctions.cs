using System.Diagnostics;

namespace ObsaNex.Helpers;

/// <summary>
/// Process queries that differ by operating system.
/// </summary>
public interface IProcessFunctions
{
	/// <summary>
	/// The parent of the process, or null when it has none or it is gone.
	/// </summary>
	Process? GetParent(Process process);
}
