using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using Helium.App.Helpers;
using Helium.App.Models.Helpers;

namespace Helium.App.UserControls;

/// <summary>
/// The rating field of the advanced tag editor, 0 to 10 (half stars), with its lock toggle: a locked field keeps its
/// rating when another file is loaded.
/// </summary>
public partial class LockRatingControl : BaseLockControl
{
    private int _orgData;

    public LockRatingControl()
    {
        InitializeComponent();
        var items = new List<KeyValuePair<int, string>>();
        for (var i = 0; i <= 10; i++)
        {
            items.Add(new KeyValuePair<int, string>(i, GeneralAppHelpers.RatingToString((byte)TalrofenHelpers.UpsizeRating(i))));
        }
        ComboBox.ItemsSource = items;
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
        get => ComboBox.SelectedValue is int rating ? rating : 0;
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
