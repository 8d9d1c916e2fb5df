/*
 * Code-behind that shows an artist biography in a child HTML control and reports layout width and
 * whether a biography exists to an ArtistDetailsVm, but only when that view model is the
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.ViewModels;
using Helium.App.UserControls.Views;

namespace Helium.App.UserControls.Insights;

/// <summary>
/// Interaction logic for ArtistDetailInsightsUserControl.xaml
/// </summary>
public partial class ArtistDetailInsightsUserControl : HelpBaseUserControl
{
    public ArtistDetailInsightsUserControl()
    {
        InitializeComponent();
    }

    public void SetBiography(string biography)
    {
        ArtistDetailsBioUserControl.SetHtml(biography);

        if (DataContext is ArtistDetailsVm vm)
        {
            // Null and empty strings both count as no biography.
            vm.HasBiography = !string.IsNullOrEmpty(biography);
        }
    }

    private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (DataContext is ArtistDetailsVm vm)
        {
            // The test is strictly greater, so a width of exactly 1240 stays narrow.
            vm.IsWideLayout = e.NewSize.Width > 1240;
        }
    }
}
