/*
 * Wraps a combo box that lists release types from the shared ContentDataSources collection. It
 * passes key releases and the selected index to callbacks set by the caller, tagged with the key
 * from Populate.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Helium.App.ContentDatasources;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

public partial class ApReleaseTypeControl
{
    public Action<string, object, KeyEventArgs> KeyUpAction { get; set; }
    public Action<string, int> SelectionChangedAction { get; set; }
    private string ThisKey { get; set; }

    public ApReleaseTypeControl()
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
        ComboBox.ItemsSource = ContentDataSources.Instance.ReleaseTypeCollection;
    }

    private void ComboBox_KeyUp(object sender, KeyEventArgs e)
    {
        KeyUpAction?.Invoke(ThisKey, ComboBox, e); 
    }

    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Reports the position, not the item, so callers map it against the same collection; -1
        // means nothing is selected.
        SelectionChangedAction?.Invoke(ThisKey, ComboBox.SelectedIndex); 
    }
}
