/*
 * Shows an audio file's pictures in a list box. One EditApicVm serves as the data context,
 * SetProps fills it and binds the list, and selection changes are written back to it.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Features.Editing;
using Helium.App.Models;
using ZalreLia;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Properties;

public partial class FilePropertiesAPICUserControl : UserControl
{
    private readonly EditApicVm _apicVm = new();

    public FilePropertiesAPICUserControl()
    {
        InitializeComponent();
        // FindResource throws if "ActionActiveButton" is not in the application resources.
        ViewBtn.Style = (System.Windows.Style)Application.Current.FindResource("ActionActiveButton");
        DataContext = _apicVm;
    }

    public void SetProps(IMAudioFile af, string filename)
    {
        _apicVm.Populate(af.Pictures, af.ActiveFileType, filename, af.Album, af.Artist);
        ApicLb.ItemsSource = _apicVm.Pictures;
    }

    public bool HasPictures => _apicVm.Pictures.Any();

    public void ClearPictures()
    {
        _apicVm.ClearPictures();
    }

    private void ApicLb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var item = ApicLb.SelectedItem;
        // The cast throws for a non-EditApicItem item, while a cleared selection passes null
        // through.
        _apicVm.SelectedItem = (EditApicItem)item;
    }
}
