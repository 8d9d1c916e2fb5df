using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Helium.App.Helpers;

/// <summary>
/// This behavior fixes bubbling scroll event from inner rad container (i.e. combobox) to outer radgridview
/// </summary>
public sealed class BubbleScrollEvent : Behavior<UIElement> // only use Xaml.Behaviors package!
{
    /// <summary>
    /// Hooks the tunnelling PreviewMouseWheel so the wheel is caught before an inner scrollable
    /// control can consume it.
    /// </summary>
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
        base.OnDetaching();
    }

    #region Event handlers

    void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Marking the original handled stops the inner control scrolling; a fresh bubbling
        // MouseWheel is then raised from this element so the outer grid receives it.
        e.Handled = true;
        var eventArg =
            new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent
            };
        AssociatedObject.RaiseEvent(eventArg);
    }

    #endregion Event handlers
}
