using System.Windows;
using System.Windows.Media;

namespace Helium.App.UserControls;

/// <summary>
/// The BPM field of the advanced tag editor, with its calculate and manual (tap) buttons, whose commands the editor
/// hands in, and its lock toggle: a locked field keeps its number when another file is loaded. An empty field is
/// saved as 0.
/// </summary>
public partial class LockBpmControl : BaseLockControl
{
    private int? _orgData;

    public LockBpmControl()
    {
        InitializeComponent();
        ThisToggleButton = ToggleButton;
    }

    public string ControlTitle
    {
        get => TextBlock.Text;
        set => TextBlock.Text = value;
    }

    /// <summary>
    /// Null is an empty field. Setting it does nothing while the control is locked, except recording the loaded value.
    /// </summary>
    public int? ValueContent
    {
        get => NumericUpDown.Value.HasValue ? (int)NumericUpDown.Value.Value : null;
        set
        {
            _orgData = value;
            if (IsLocked)
                return;
            NumericUpDown.Value = value;
            SetControlColor();
        }
    }

    public int ValueForSave => ValueContent ?? 0;

    public override bool IsDataChanged => ValueContent != _orgData;

    public override void UpdateControlColors(Brush newColor)
    {
        NumericUpDown.Background = newColor;
    }

    private void NumericUpDown_OnLostFocus(object sender, RoutedEventArgs e)
    {
        SetControlColor();
    }
}
