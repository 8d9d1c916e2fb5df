/*
 * Code-behind for a track insights view that sets TracksVm.IsWideLayout to whether its width
 * exceeds 1240 units. It does nothing when the DataContext is some other type.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Insights;

/// <summary>
/// Interaction logic for TrackInsightsUserControl.xaml
/// </summary>
public partial class TrackInsightsUserControl : HelpBaseUserControl
{
    public TrackInsightsUserControl()
    {
        InitializeComponent();
    }

    private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (DataContext is TracksVm vm)
        {
            vm.IsWideLayout = e.NewSize.Width > 1240;
        }
    }
}
