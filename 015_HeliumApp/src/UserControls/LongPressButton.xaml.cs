/*
 * Extends the WPF Button so that holding the left mouse button opens a popup menu built from a
 * bound collection, while a short click still acts as a normal click. Pressing starts a dispatcher
 * timer set to LongPressDelay, and releasing the button or leaving the control stops it. If the
 * timer fires first, the tick handler builds a RadContextMenu with one item per entry, opens it
 * below the button and sets a flag. That flag makes the next mouse-up get swallowed instead of
 * raising Click, and it is reset on each press.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

/// <summary>
/// Button that shows a history context menu on long press (mouse hold).
/// Normal button with long-press history; use for buttons that need long press support.
/// </summary>
public class LongPressButton : Button
{
    public static readonly DependencyProperty HistoryItemsSourceProperty =
        DependencyProperty.Register(nameof(HistoryItemsSource), typeof(IEnumerable), typeof(LongPressButton));

    public static readonly DependencyProperty HistoryItemCommandProperty =
        DependencyProperty.Register(nameof(HistoryItemCommand), typeof(ICommand), typeof(LongPressButton));

    public static readonly DependencyProperty HistoryItemTemplateProperty =
        DependencyProperty.Register(nameof(HistoryItemTemplate), typeof(DataTemplate), typeof(LongPressButton));

    /// <summary>
    /// The default is 500 ms, and the value is read on each press, so a change takes effect at the
    /// next press.
    /// </summary>
    public static readonly DependencyProperty LongPressDelayProperty =
        DependencyProperty.Register(nameof(LongPressDelay), typeof(int), typeof(LongPressButton), new PropertyMetadata(500));

    /// <summary>
    /// Collection of items that shows the history in a context menu popup at long click.
    /// </summary>
    public IEnumerable HistoryItemsSource
    {
        get => (IEnumerable)GetValue(HistoryItemsSourceProperty);
        set => SetValue(HistoryItemsSourceProperty, value);
    }

    /// <summary>
    /// Optional: command to execute when a history row is clicked.
    /// </summary>
    public ICommand? HistoryItemCommand
    {
        get => (ICommand?)GetValue(HistoryItemCommandProperty);
        set => SetValue(HistoryItemCommandProperty, value);
    }

    /// <summary>
    /// Optional: custom template for each history item row.
    /// </summary>
    public DataTemplate? HistoryItemTemplate
    {
        get => (DataTemplate?)GetValue(HistoryItemTemplateProperty);
        set => SetValue(HistoryItemTemplateProperty, value);
    }

    /// <summary>
    /// Hold time in milliseconds before the history popup opens. Default 500 ms.
    /// </summary>
    public int LongPressDelay
    {
        get => (int)GetValue(LongPressDelayProperty);
        set => SetValue(LongPressDelayProperty, value);
    }

    /// <summary>
    /// One timer is reused for every press and stopped on up, on leave and on its own tick, so it
    /// fires at most once per press.
    /// </summary>
    private readonly DispatcherTimer _holdTimer;
    /// <summary>
    /// This is true only between a tick that opened the menu and the next mouse-up, and it decides
    /// whether that release is swallowed.
    /// </summary>
    private bool _popupOpened;

    public LongPressButton()
    {
        _holdTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(500)
        };
        _holdTimer.Tick += OnHoldTimerTick;
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        _popupOpened = false;
        // The interval is refreshed here and not only in the constructor, so a LongPressDelay set
        // after construction is applied.
        _holdTimer.Interval = TimeSpan.FromMilliseconds(LongPressDelay);
        _holdTimer.Start();
        base.OnMouseLeftButtonDown(e);
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        _holdTimer.Stop();
        if (_popupOpened)
        {
            // Marking the event handled and skipping the base call stops the button from raising
            // Click after the menu has opened.
            e.Handled = true;
            _popupOpened = false;
            return;
        }
        base.OnMouseLeftButtonUp(e);
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
        _holdTimer.Stop();
        base.OnMouseLeave(e);
    }

    private void OnHoldTimerTick(object? sender, EventArgs e)
    {
        _holdTimer.Stop();
        var items = HistoryItemsSource;
        if (items == null)
        {
            return;
        }
        var contextMenu = new RadContextMenu { StaysOpen = false };
        var command = HistoryItemCommand;
        var itemTemplate = HistoryItemTemplate;
        foreach (var item in items)
        {
            var menuItem = new RadMenuItem { Tag = item };
            if (itemTemplate != null)
            {
                menuItem.HeaderTemplate = itemTemplate;
                menuItem.Header = item;
            }
            else
            {
                // Without a template, the header is the item's text, and a null item shows an
                // empty header.
                menuItem.Header = item?.ToString() ?? string.Empty;
            }
            if (command != null)
            {
                menuItem.Command = command;
                menuItem.CommandParameter = item;
            }
            contextMenu.Items.Add(menuItem);
        }
        // An empty collection opens nothing and leaves _popupOpened false, so the release still
        // clicks normally.
        if (contextMenu.Items.Count == 0)
        {
            return;
        }
        _popupOpened = true;
        contextMenu.PlacementTarget = this;
        contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
        contextMenu.IsOpen = true;
    }
}
