using System.Windows.Controls;
using System.Windows.Media;
using Helium.App.ContentDatasources;

namespace Helium.App.UserControls;

/// <summary>
/// The release type field of the advanced tag editor (the values of ReleaseTypes), with its lock toggle: a locked
/// field keeps its value when another file is loaded.
/// </summary>
public partial class LockReleaseTypeControl : BaseLockControl
{
    private int _orgData;

    public LockReleaseTypeControl()
    {
        InitializeComponent();
        ComboBox.ItemsSource = ContentDataSources.Instance.ReleaseTypeCollection;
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
        get => ComboBox.SelectedValue is int releaseType ? releaseType : 0;
        set
        {
            _orgData = value;
            if (IsLocked)
                return;
            ComboBox.SelectedValue = value;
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
