/*
 * App-wide shared state: queued file names held as a set, running and script flags, the script
 * owner window, and a read-only UI Dispatcher.
 */
using System.Collections.Generic;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace Helium.App.Infrastructure.Startup;

public interface IGlobalState
{
    HashSet<string> QueuedFiles { get; set; }
    bool IsRunning { get; set; }
    RadWindow ScriptOwnerWindow { get; set; }
    Dispatcher UiDispatcher { get; }
    bool RunningScript { get; set; }
}
