/*
 * Shows a titled combo box that offers stored values for one tag key, and passes its focus loss,
 * text edits and key releases to callbacks set by the caller, tagged with that key. Populate sets
 * the key and the first list. UpdateDataContents reloads the list after the shared data changes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Helium.App.ContentDatasources;

namespace Helium.App.UserControls;

public partial class ApTextControl
{
    public Action<string, string, RadComboBox> LostFocusAction { get; set; }
    public Action<string, string> TextChangedAction { get; set; }
    public Action<string, object, KeyEventArgs> KeyUpAction { get; set; }

    private string ThisKey { get; set; }

    public ApTextControl()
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
        // The key is stored before the lookup, so callbacks carry it even if loading the list
        // throws; any such exception is swallowed, and the list stays as it was.
        ThisKey = tag; 
        try
        {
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
