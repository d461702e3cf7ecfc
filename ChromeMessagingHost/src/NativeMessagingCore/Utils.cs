/*
 * Static helpers for the program's own paths and for short reply strings sent to pipe clients.
 */
using NLog;
using System.IO;
using System.Reflection;

namespace ChromeMessagingHost.NativeMessagingCore;

internal static class Utils
{
	private static Logger Logger { get; } = LogManager.GetCurrentClassLogger();

	public static string AssemblyLoadDirectory()
	{
		return Path.GetDirectoryName(typeof(Utils).Assembly.Location)!;
	}

	public static string AssemblyExecuteablePath()
	{
		var exePath = Environment.ProcessPath;
		// When the runtime gives no process path, the path is built from the base directory and
		// the assembly name, with .exe added on Windows.
		if (exePath is null)
		{
			var executeableName = typeof(Utils).Assembly.GetName().Name;
            if (OperatingSystem.IsWindows())
            {
                executeableName += ".exe";
            }
            exePath = Path.Combine(AppContext.BaseDirectory, executeableName);
		}
		return exePath;
	}

	/// <summary>
	/// For example, pong becomes {message: 'pong'}.
	/// </summary>
	public static string GetMessageFormat(string message)
	{
		return "{message: '" + message + "'}";
	}
}
