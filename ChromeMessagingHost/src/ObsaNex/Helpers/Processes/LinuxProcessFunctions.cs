using System.Diagnostics;

namespace ObsaNex.Helpers.Processes;

public class LinuxProcessFunctions : IProcessFunctions
{
	/// <summary>
	/// The parent id is the fourth field of /proc/PID/stat, after the name in parentheses.
	/// </summary>
	public Process? GetParent(Process process)
	{
		try
		{
			var stat = File.ReadAllText($"/proc/{process.Id}/stat");
			var fields = stat[(stat.LastIndexOf(')') + 2)..].Split(' ');
			var parentId = int.Parse(fields[1]);
			return parentId > 0 ? Process.GetProcessById(parentId) : null;
		}
		catch (Exception e) when (e is IOException or ArgumentException or InvalidOperationException)
		{
			return null;
		}
	}
}
