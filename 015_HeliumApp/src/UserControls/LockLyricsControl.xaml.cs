using System.Windows;
using System.Windows.Media;

namespace Helium.App.UserControls;

/// <summary>
/// A multi-line text field of the advanced tag editor (lyrics, biography), with its lock toggle: a locked field
/// keeps its text when another file is loaded.
/// </summary>
public partial class LockLyricsControl : BaseLockControl
{
    private string _orgData = string.Empty;

    public LockLyricsControl()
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
    /// Setting it does nothing while the control is locked, except recording the loaded value.
    /// </summary>
    public string TextContent
    {
        get => TextBox.Text;
        set
        {
            _orgData = value ?? string.Empty;
            if (IsLocked)
                return;
            TextBox.Text = _orgData;
            SetControlColor();
        }
    }

    public override bool IsDataChanged => TextBox.Text != _orgData;

    public override void UpdateControlColors(Brush newColor)
    {
        TextBox.Background = newColor;
    }

    private void TextBox_OnLostFocus(object sender, RoutedEventArgs e)
    {
        SetControlColor();
    }
}
