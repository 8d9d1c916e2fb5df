/*
 * Shows a titled combo box that lists stored values for one tag key, and passes its focus loss,
 * text edits and key releases to callbacks set by the caller, each tagged with that key. Populate
 * must run first, because it stores the key that every callback and UpdateDataContents use. The
 * list comes from the shared ContentDataSources instance.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Helium.App.ContentDatasources;

namespace Helium.App.UserControls;

public partial class ApButtonTextControl
{
    public Action<string, string, Telerik.Windows.Controls.RadComboBox> LostFocusAction { get; set; }
    public Action<string, string> TextChangedAction { get; set; }
    public Action<string, object, KeyEventArgs> KeyUpAction { get; set; }

    /// <summary>
    /// Set only by Populate, so a callback that fires before Populate passes a null key.
    /// </summary>
    private string ThisKey { get; set; }

    public ApButtonTextControl()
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
        try
        {
            ThisKey = tag;
            // A missing key leaves ItemsSource unchanged, and any exception here is swallowed, so
            // the box still works without a list.
            if (ContentDataSources.Instance.Data.ContainsKey(tag))
            {
                ComboBox.ItemsSource = ContentDataSources.Instance.GetSortedData(tag);
            }
        }
        catch
        {
        }
    }

    public void UpdateDataContents()
    {
        if (ContentDataSources.Instance.Data.ContainsKey(ThisKey))
        {
            ComboBox.ItemsSource = ContentDataSources.Instance.GetSortedData(ThisKey);
        }
    }

    private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
    {
        LostFocusAction?.Invoke(ThisKey, ComboBox.Text, ComboBox); 
    }

    private void ComboBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        TextChangedAction?.Invoke(ThisKey, ComboBox.Text);
    }

    private void ComboBox_KeyUp(object sender, KeyEventArgs e)
    {
        KeyUpAction?.Invoke(ThisKey, ComboBox, e); 
    }
}
