using System.Windows;
using System.Windows.Media;
using Helium.App.ContentDatasources;

namespace Helium.App.UserControls;

/// <summary>
/// A text field of the advanced tag editor, named by its Tag (TE_TITLE, TE_ALBUM...), with its lock toggle: a
/// locked field keeps its text when another file is loaded. The drop-down offers the values the editors remembered
/// for that Tag.
/// </summary>
public partial class LockTextControl : BaseLockControl
{
    private string _orgData = string.Empty;

    public LockTextControl()
    {
        InitializeComponent();
        ThisToggleButton = ToggleButton;
    }

    /// <summary>
    /// Raised when the text box loses focus (the editor fills the sort-order fields then).
    /// </summary>
    public event RoutedEventHandler? OnControlLostFocus;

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
        get => ComboBox.Text ?? string.Empty;
        set
        {
            _orgData = value ?? string.Empty;
            if (IsLocked)
                return;
            ComboBox.Text = _orgData;
            SetControlColor();
        }
    }

    public override bool IsDataChanged => (ComboBox.Text ?? string.Empty) != _orgData;

    public override void UpdateControlColors(Brush newColor)
    {
        ComboBox.Background = newColor;
    }

    private void LockTextControl_OnLoaded(object sender, RoutedEventArgs e)
    {
        var text = ComboBox.Text;
        ComboBox.ItemsSource = ContentDataSources.Instance.GetSortedData(Tag as string ?? string.Empty);
        ComboBox.Text = text;
    }

    private void ComboBox_OnLostFocus(object sender, RoutedEventArgs e)
    {
        SetControlColor();
        OnControlLostFocus?.Invoke(this, e);
    }
}
