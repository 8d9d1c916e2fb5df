/*
 * Runs an action on the app's dispatcher thread: directly when the caller is already on it,
 * otherwise queued with BeginInvoke, which returns without waiting for the action to run.
 */
using Helium.App.Helpers;
using System;
using System.Windows.Threading;

namespace Helium.App.Infrastructure.Wpf {
    public class DispatcherHelper {
        public static void RunOnMainThread(Action action) {
            if (GeneralAppHelpers.CurrentDispatcher.CheckAccess()) {
                action();
            }
            else {
                GeneralAppHelpers.CurrentDispatcher.BeginInvoke(action);
            }
        }
    }
}
