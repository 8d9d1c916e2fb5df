/*
 * Holds a single method, SetIsEnabled, whose body is empty, so a call leaves the object and the
 * action untouched.
 */
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Helium.App.Helpers;

public static class RowReorderBehavior
{
    public static void SetIsEnabled(DependencyObject obj, bool value, Action<string[]>? filesDroppedAction = null)
    {
    }
}
