/*
 * Holds process-wide mutable state shared through IGlobalState, plus a static stopwatch for timing
 * startup. The UI dispatcher is captured in the constructor, so GlobalState must be created while
 * Application.Current is set.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces;
using Telerik.Windows.Controls;

namespace Helium.App.Infrastructure.Startup
{
	public class GlobalState: IGlobalState
	{
		public HashSet<string> QueuedFiles { get; set; }
        public bool IsRunning { get; set; }

        public RadWindow ScriptOwnerWindow { get; set; }
        public Dispatcher UiDispatcher { get; }
        public bool RunningScript { get; set; }

        public GlobalState()
		{
			UiDispatcher = Application.Current.Dispatcher;
		}
	}

	public class GlobalTimer
	{
		public static Stopwatch Instance = new Stopwatch();
		public GlobalTimer()
		{
		}
	}
}
