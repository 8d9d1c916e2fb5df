/*
 * A lockable combo box for picking a whole-number temperature from 0 to 10. Setting FloatContent
 * records the value and, unless locked, selects the matching index; IsDataChanged compares the
 * selection with that recorded value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Helium.App.Types;
using Helium.App.UserControls;

namespace Helium.App.UserControls;

/// <summary>
/// Interaction logic for LockTemperatureControl.xaml
/// </summary>
public partial class LockTemperatureControl : BaseLockControl
{
    public LockTemperatureControl()
    {
        InitializeComponent();

        // Set some dummy data.
        var items = new List<AteTemperatureItem>();
        for (var i = 0; i <= 10; i++)
        {
            items.Add(new AteTemperatureItem
            {
                Temperature = i,
            });
        }

        ComboBox.ItemsSource = items;
        ThisToggleButton = ToggleButton;
    }

    public string ControlTitle
    {
        get => TextBlock.Text;
        set => TextBlock.Text = value;
    }

    private float _orgData;

    public float FloatContent
    {
        // Returns the selected index, not the stored value; it equals the temperature only because
        // the items run 0 to 10 in order.
        get => ComboBox.SelectedIndex;
        set
        {
            // Recorded even while locked, so IsDataChanged compares against the latest value.
            _orgData = value;

            if (IsLocked)
                return;

            var val = (int)Math.Round(value);
            // Math.Round rounds halves to even, so 2.5 selects 2, while 12.6 rounds to 13 and
            // falls back to index 0.
            if (val < 0 || val >= ComboBox.Items.Count)
            {
                val = 0;
            }
            
            ComboBox.SelectedIndex = val;
        }
    }

    /// <summary>
    /// Because of that fallback, a stored 13 with index 0 selected reports a change.
    /// </summary>
    public override bool IsDataChanged => (ComboBox.SelectedIndex != (int)Math.Round(_orgData));

    public override void UpdateControlColors(Brush newColor)
    {
        ComboBox.Background = newColor;
    }

    private void ComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        SetControlColor();
    }
}
