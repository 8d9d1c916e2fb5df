using System.Windows;
using System.Windows.Media;
using Helium.App.ContentDatasources;

namespace Helium.App.UserControls;

/// <summary>
/// A text field of the advanced tag editor with a button that opens its editor (artists, genres, labels, IPLS/MCL)
/// or starts a calculation (initial key); the editor hands the button its command. OriginalData holds the raw value
/// where the text shows a formatted one (IPLS/MCL). A locked field keeps its values when another file is loaded.
/// </summary>
public partial class LockButtonControl : BaseLockControl
{
    private string _orgData = string.Empty;
    private string _originalData = string.Empty;

    public LockButtonControl()
    {
        InitializeComponent();
        ThisToggleButton = ToggleButton;
    }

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

    /// <summary>
    /// The raw value behind the text; kept while the control is locked.
    /// </summary>
    public string OriginalData
    {
        get => _originalData;
        set
        {
            if (IsLocked)
                return;
            _originalData = value ?? string.Empty;
        }
    }

    /// <summary>
    /// True when the text stands for several values (multiple artists); the text is then edited through the button.
    /// </summary>
    public bool HasMultipleData { get; set; }

    /// <summary>
    /// Only the text is turned off: the button stays usable, so a field holding several values is still edited
    /// through its dialog.
    /// </summary>
    public override void EnableControl(bool isEnabled)
    {
        ComboBox.IsEnabled = isEnabled;
        ComboBox.Opacity = !isEnabled ? 0.4 : 1;
    }

    public override bool IsDataChanged => (ComboBox.Text ?? string.Empty) != _orgData;

    public override void UpdateControlColors(Brush newColor)
    {
        ComboBox.Background = newColor;
    }

    private void LockButtonControl_OnLoaded(object sender, RoutedEventArgs e)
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
