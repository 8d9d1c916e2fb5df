using System.Windows;
using System.Windows.Media;

namespace Helium.App.UserControls;

/// <summary>
/// A number field of the advanced tag editor (years, track and CD numbers), with its lock toggle: a locked field
/// keeps its number when another file is loaded. An empty field is saved as 0.
/// </summary>
public partial class LockNumericControl : BaseLockControl
{
    private int? _orgData;

    public LockNumericControl()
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
