using System.Windows.Controls;
using System.Windows.Media;
using Helium.App.ContentDatasources;
using ZalreLia.Abstractions.Types;

namespace Helium.App.UserControls;

/// <summary>
/// The quality field of the advanced tag editor (the values of TrackQuality), with its lock toggle: a locked field
/// keeps its value when another file is loaded.
/// </summary>
public partial class LockQualityControl : BaseLockControl
{
    private int _orgData;

    public LockQualityControl()
    {
        InitializeComponent();
        ComboBox.ItemsSource = ContentDataSources.Instance.QualitiesCollection;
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
    public int IntContent
    {
        get => ComboBox.SelectedValue is TrackQuality quality ? (int)quality : 0;
        set
        {
            _orgData = value;
            if (IsLocked)
                return;
            ComboBox.SelectedValue = (TrackQuality)value;
            SetControlColor();
        }
    }

    public override bool IsDataChanged => IntContent != _orgData;

    public override void UpdateControlColors(Brush newColor)
    {
        ComboBox.Background = newColor;
    }

    private void ComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        SetControlColor();
    }
}
