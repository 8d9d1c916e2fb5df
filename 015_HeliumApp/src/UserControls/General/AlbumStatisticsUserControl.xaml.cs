/*
 * Code-behind for an album statistics panel: the caller binds an AlbumDetailsVm, feeds track and
 * overall statistics collections to two list boxes, and switches the root's and both lists'
 * backgrounds between a given brush and the palette's main color.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using static Telerik.Windows.Controls.VisualStudio2013Palette;

namespace Helium.App.UserControls.General;

public partial class AlbumStatisticsUserControl : UserControl
{
    public AlbumStatisticsUserControl()
    {
        InitializeComponent();
    }

    public void InitControl(AlbumDetailsVm viewModel)
    {
        DataContext = viewModel;
    }
    
    public void RestoreBackground()
    {
        Root.Background = new SolidColorBrush(Palette.MainColor);
        StatisticsListbox.Background = new SolidColorBrush(Palette.MainColor);
        OverallListbox.Background = new SolidColorBrush(Palette.MainColor);
    }

    public void SetBackground(Brush background)
    {
        Root.Background = background;
        StatisticsListbox.Background = background;
        OverallListbox.Background = background;
    }

    public void UpdateTrackStatistics(ObservableCollection<TrackStatisticsItem> items)
    {
        // Only the first collection is bound. Later calls are ignored until ClearTrackStatistics
        // sets ItemsSource back to null.
        if (StatisticsListbox.ItemsSource == null)
        {
            StatisticsListbox.ItemsSource = items;
        }
    }
    
    public void ClearTrackStatistics()
    {
        StatisticsListbox.ItemsSource = null;
    }

    public void UpdateOverallStatistics(ObservableCollection<OverallStatisticsItem> items)
    {
        // Unlike track statistics, this replaces the bound collection on every call.
        OverallListbox.ItemsSource = items;
    }
}
