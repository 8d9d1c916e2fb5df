/*
 * Shows one ranked statistics list, chosen by StatisticTypes, which the host sets before the
 * control loads. On Loaded, the view model fills its collections for that type. The control then
 * points the list box at the matching collection and item template, sets the header, and shows the
 * artist thumbnails only for artist rankings. Clicking a thumbnail browses that artist through the
 * view model. Unloading clears the most-played collections.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;

namespace Helium.App.UserControls;


public partial class TopStatisticsUserControl : IStatusbar, IContentUnloader
{
    


    /// <summary>
    /// Read only when a refresh runs, so changing it afterwards has no effect until
    /// GlobalRefreshAsync is called again.
    /// </summary>
    public TopStatisticsTypes StatisticTypes { get; set; }
    
    /// <summary>
    /// The control owns its view model and uses it as the DataContext, so bindings in markup and
    /// the code below share the same collections.
    /// </summary>
    private readonly TopStatisticsVm _vm = new();
    
    
    public TopStatisticsUserControl()
    {
        InitializeComponent();
        DataContext = _vm;
    }

    

    
    
    
    
    
    /// <summary>
    /// Refreshes all the items in this singular view, and sets the appropriate template
    /// </summary>
    public async Task GlobalRefreshAsync()
    {
        // Population is awaited first so the collection picked below already holds data for the
        // requested type.
        await _vm.PopulateAsync(StatisticTypes);

        // Each case fills the same four targets: data source, item template, thumbnail visibility
        // and localized header. A type with no case leaves them as they were.
        switch (StatisticTypes)
        {
            case TopStatisticsTypes.Genres:
                RadListBox.ItemsSource = _vm.TopGenreStatisticsItems;
                // FindResource throws if the key is missing, so each template key must exist in
                // the control's resources.
                RadListBox.ItemTemplate = FindResource("StatBarGenres") as DataTemplate;
                ThumbsCard.Visibility = Visibility.Collapsed;
                HeaderTb.Text = TranslationHelper.GetString("TopGenres");
                break;
            
            case TopStatisticsTypes.Artists:
                RadListBox.ItemsSource = _vm.TopArtistStatisticsItems;
                RadListBox.ItemTemplate = FindResource("StatBarArtists") as DataTemplate;
                // Thumbnails are shown only for the two artist rankings, since clicking one
                // browses an artist.
                ThumbsCard.Visibility = Visibility.Visible;
                HeaderTb.Text = TranslationHelper.GetString("TopArtists");
                break;
            
            case TopStatisticsTypes.Years:
                RadListBox.ItemsSource = _vm.TopYearStatisticsItems;
                RadListBox.ItemTemplate = FindResource("StatBarYears") as DataTemplate;
                ThumbsCard.Visibility = Visibility.Collapsed;
                HeaderTb.Text = TranslationHelper.GetString("TopYears");
                break;
            
            case TopStatisticsTypes.Countries:
                RadListBox.ItemsSource = _vm.TopCountriesStatisticsItems;
                RadListBox.ItemTemplate = FindResource("StatBarCountries") as DataTemplate;
                ThumbsCard.Visibility = Visibility.Collapsed;
                HeaderTb.Text = TranslationHelper.GetString("TopCountries");
                break;
            
            case TopStatisticsTypes.Labels:
                RadListBox.ItemsSource = _vm.TopLabelsStatisticsItems;
                // Unlike the other cases, this key is singular, "StatBarLabel", and it must match
                // the resource name exactly.
                RadListBox.ItemTemplate = FindResource("StatBarLabel") as DataTemplate;
                ThumbsCard.Visibility = Visibility.Collapsed;
                HeaderTb.Text = TranslationHelper.GetString("TopLabels");
                break;
            
            case TopStatisticsTypes.MostPlayedGenres:
                RadListBox.ItemsSource = _vm.MostPlayedGenreStatisticsItems;
                RadListBox.ItemTemplate = FindResource("StatBarGenres") as DataTemplate;
                ThumbsCard.Visibility = Visibility.Collapsed;
                HeaderTb.Text = TranslationHelper.GetString("MostPlayedGenres");
                break;
            
            case TopStatisticsTypes.MostPlayedArtists:
                RadListBox.ItemsSource = _vm.MostPlayedArtistStatisticsItems;
                RadListBox.ItemTemplate = FindResource("StatBarArtists") as DataTemplate;
                ThumbsCard.Visibility = Visibility.Visible;
                HeaderTb.Text = TranslationHelper.GetString("MostPlayedArtists");
                break;
            
            case TopStatisticsTypes.MostPlayedYears:
                RadListBox.ItemsSource = _vm.MostPlayedYearStatisticsItems;
                RadListBox.ItemTemplate = FindResource("StatBarYears") as DataTemplate;
                ThumbsCard.Visibility = Visibility.Collapsed;
                HeaderTb.Text = TranslationHelper.GetString("MostPlayedYears");
                break;
        }
    }

    /// <summary>
    /// Navigation is enabled only after the list has been filled, so the view counts as active once
    /// its data is in place.
    /// </summary>
    private async void TopStatisticsPage_OnLoaded(object sender, RoutedEventArgs e)
    {
        await GlobalRefreshAsync();
        
        GlobalViewStates.ActiveViewType = ViewTypes.Statistics;
        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
    }

    

    private void ThumbsListbox_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        // The cast assumes the thumbnail list holds StatisticsPictureItem objects. A click that
        // selects nothing leaves SelectedItem null and is ignored.
        var selectedItem = (StatisticsPictureItem)ThumbsListbox.SelectedItem;

        if (selectedItem == null)
            return;
        
        // The item's Id is passed as the artist to browse.
        _vm.BrowseArtistCommand.Execute(selectedItem.Id);
    }
    
    
    
    
    
    public string StatusbarText
    {
        // This view puts no text in the status bar.
        get => string.Empty;
    }
     
    /// <summary>
    /// Only the three most-played collections are cleared here; the other top lists are left
    /// untouched.
    /// </summary>
    public void UnloadContent()
    {
        _vm.MostPlayedArtistStatisticsItems?.Clear();
        _vm.MostPlayedGenreStatisticsItems?.Clear();
        _vm.MostPlayedYearStatisticsItems?.Clear();
    }
}
