using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Views;

/// <summary>
/// The label link of the album details: shows the album's label and opens its label details.
/// </summary>
public partial class LabelLinkUserControl : UserControl
{
    public LabelLinkUserControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The label is looked up by its name; an album without a label, or a name the library does not
    /// hold, opens nothing.
    /// </summary>
    private async void LabelHyperlink_OnClick(object sender, RoutedEventArgs e)
    {
        var labelName = (DataContext as AlbumDetailsVm)?.Album?.AlbumLabel;
        if (string.IsNullOrEmpty(labelName))
            return;

        var labelId = await ServiceLocator.Instance.LabelViewBusiness.GetLabelIdByNameAsync(labelName);
        if (labelId != -1)
            GeneralAppHelpers.GetMainWindow.ShowLabelDetails(labelId, true);
    }
}
