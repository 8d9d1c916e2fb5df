/*
 * Wraps the Win32 SetThreadExecutionState call to keep the system and display awake, and to
 * release that request again. Both calls do nothing unless the global EnablePreventSleep setting
 * is on.
 */
using Helium.App.Models;
using System;
using System.Runtime.InteropServices;

namespace Helium.App.Helpers
{
	public static class PowerManagement
	{
		[FlagsAttribute]
		public enum ExecutionState : uint
		{
			ES_AWAYMODE_REQUIRED = 0x00000040,
			ES_CONTINUOUS = 0x80000000,
			ES_DISPLAY_REQUIRED = 0x00000002,
			ES_SYSTEM_REQUIRED = 0x00000001
		}

		[DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState")]
		private static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);

		public static void PreventSleep()
		{
			if (!HeliumGlobal.Instance.EnablePreventSleep)
				return;

			SetThreadExecutionState(ExecutionState.ES_CONTINUOUS | ExecutionState.ES_DISPLAY_REQUIRED | ExecutionState.ES_SYSTEM_REQUIRED);
		}

		public static void AllowSleep()
		{
			if (!HeliumGlobal.Instance.EnablePreventSleep)
				return;

			// ES_CONTINUOUS alone clears the display and system flags set by PreventSleep, so
			// normal idle sleep resumes.
			SetThreadExecutionState(ExecutionState.ES_CONTINUOUS);
		}
	}
}
