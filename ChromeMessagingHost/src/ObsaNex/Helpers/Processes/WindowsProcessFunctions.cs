/*
 * Finds the process that started a given one on Windows by asking ntdll's
 * NtQueryInformationProcess for the process's basic information and looking up the parent ID it
 * holds. Any failure gives null, including a non-zero status or a parent that has already exited.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ObsaNex.Helpers.Processes;

public class WindowsProcessFunctions : IProcessFunctions
{
	/// <summary>
	/// Reads InheritedFromUniqueProcessId of the process's basic information.
	/// </summary>
	public Process? GetParent(Process process)
	{
		try
		{
			var info = new ProcessBasicInformation();
			var status = NtQueryInformationProcess(process.Handle, 0, ref info, Marshal.SizeOf(info), out _);
			if (status != 0)
				return null;
			return Process.GetProcessById(info.InheritedFromUniqueProcessId.ToInt32());
		}
		catch (Exception e) when (e is ArgumentException or InvalidOperationException or System.ComponentModel.Win32Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Field order and pointer-sized types must match the native basic-information layout, since
	/// the call fills the struct by position.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	private struct ProcessBasicInformation
	{
		public IntPtr ExitStatus;
		public IntPtr PebBaseAddress;
		public IntPtr AffinityMask;
		public IntPtr BasePriority;
		public IntPtr UniqueProcessId;
		public IntPtr InheritedFromUniqueProcessId;
	}

	[DllImport("ntdll.dll")]
	private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass,
		ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);
}
