/*
 * Base class for a WPF control that can be locked, paired with a toggle button, and recolored by
 * its lock and edit state. Every assignment to IsLocked calls SetControlColor, which picks the
 * Locked color or, when unlocked, the User or None color depending on IsDataChanged, and hands it
 * to UpdateControlColors. Derived controls override those two members; the base versions report no
 * change and paint nothing.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Helium.App.Helpers;

namespace Helium.App.UserControls;

public class BaseLockControl : UserControl
{
    protected ChangedByType ChangedBy;

    public ToggleButton? ThisToggleButton { get; set; }

    private bool _isLocked;

    public bool IsLocked
    {
        get => _isLocked;
        set
        {
            _isLocked = value;
            SetControlColor();
        }
    }

    public virtual bool IsDataChanged => false;

    public virtual void UpdateControlColors(Brush newColor) { }

    public virtual void SetControlColor()
    {
        if (!IsLocked)
        {
            // ChangedBy is refreshed only while unlocked; locking keeps the last User or
            // None value.
            ChangedBy = IsDataChanged ? ChangedByType.User : ChangedByType.None;
            UpdateControlColors(ChangedByColorHelper.GetChangedByColor(ChangedBy));
        }
        else
        {
            UpdateControlColors(ChangedByColorHelper.GetChangedByColor(ChangedByType.Locked));
        }
    }

    /// <summary>
    /// Disabled controls are drawn at 40% opacity and enabled ones at full opacity.
    /// </summary>
    public virtual void EnableControl(bool isEnabled)
    {
        IsEnabled = isEnabled;
        Opacity = !isEnabled ? 0.4 : 1;
    }

    /// <summary>
    /// ThisToggleButton must be assigned before this call, because it is dereferenced without a
    /// null check.
    /// </summary>
    public void SetLockedState(bool isLocked)
    {
        IsLocked = isLocked;
        ThisToggleButton!.IsChecked = isLocked;
    }

    protected virtual void ToggleButton_Checked(object sender, System.Windows.RoutedEventArgs e)
    {
        IsLocked = true;
    }

    protected virtual void ToggleButton_Unchecked(object sender, System.Windows.RoutedEventArgs e)
    {
        IsLocked = false;
    }

    protected void OnPreviewKeyDown(object? sender, KeyEventArgs e)
    {
        e.Handled = false;

        var isControlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        var isAltDown = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);

        // Ctrl+Alt+L flips the toggle button rather than IsLocked itself, so the lock changes only
        // if the Checked or Unchecked handlers are attached to that button.
        if (isControlDown && isAltDown && e.Key == Key.L)
        {
            ThisToggleButton!.IsChecked = !IsLocked;
            e.Handled = true;
        }
        else
        {
            e.Handled = false;
        }
    }
}
