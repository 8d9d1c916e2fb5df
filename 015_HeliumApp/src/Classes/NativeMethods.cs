/*
 * Windows API imports for trimming a process's working set and for counting its GDI or USER
 * objects, with the flag constants used for those counts.
 */
using System.Runtime.InteropServices;

namespace Helium.App.Classes;

public static class NativeMethods
{
	internal const uint GR_GDIOBJECTS = 0;
	internal const uint GR_USEROBJECTS = 1;
	internal const uint GR_USEROBJECTS_PEAK = 4;

	/// <summary>
	/// SetLastError lets callers read the Win32 error after a false return.
	/// </summary>
	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern bool SetProcessWorkingSetSize(IntPtr hProcess, IntPtr dwMinimumWorkingSetSize,
		IntPtr dwMaximumWorkingSetSize);


	[DllImport("User32")]
	internal static extern uint GetGuiResources(IntPtr hProcess, uint uiFlags);
}
