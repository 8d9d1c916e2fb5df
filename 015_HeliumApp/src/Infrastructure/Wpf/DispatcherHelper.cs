/*
 * Runs an action on the main dispatcher: immediately if already on its thread, otherwise queued
 * asynchronously without waiting.
 */
using System.Windows;
using Helium.App.Helpers;

namespace Helium.App.Infrastructure.Wpf;

public class DispatcherHelper
{
    public static void RunOnMainThread(Action action)
    {
        if (GeneralAppHelpers.CurrentDispatcher.CheckAccess())
        {
            action.Invoke();
        }
        else
        {
            GeneralAppHelpers.CurrentDispatcher.BeginInvoke(action);
        }
    }
}
