/*
 * Wraps a numeric up-down for one tag key and reports each whole-number value change and each key
 * release to callbacks set by the caller. Populate supplies the key.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

public partial class ApNumericControl
{
    /// <summary>
    /// Blocks the handler while it clears the value itself, so the reset does not report a second
    /// change.
    /// </summary>
    private bool _blockYearEvent;

    public Action<string, object, KeyEventArgs> KeyUpAction { get; set; }
    public Action<string, int> ValueChangedAction { get; set; }
    private string ThisKey { get; set; }

    public ApNumericControl()
    {
        InitializeComponent();
    }

    public string ControlTitle
    {
        get
        {
            return TextBlock.Text;
        }
        set
        {
            TextBlock.Text = value;
        }
    }

    public void Populate(string tag)
    {
        ThisKey = tag;
    }

    private void ComboBox_KeyUp(object sender, KeyEventArgs e)
    {
        KeyUpAction?.Invoke(ThisKey, null, e); 
    }

    private void UpDown_ValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
    {
        if (_blockYearEvent)
        {
            return;
        }

        // A cleared field reports -1, and a value is truncated, so 3.7 reports 3.
        int val = -1;

        if (UpDown.Value is not null)
        {
            val = (int)UpDown.Value.Value;
        }

        ValueChangedAction?.Invoke(ThisKey, val);

        // A zero or negative value is reported first, then cleared. A null value compares false
        // here and is left alone.
        if (UpDown.Value <= 0d)
        {
            _blockYearEvent = true;
            UpDown.Value = null;
            _blockYearEvent = false;
        }
    }
}
