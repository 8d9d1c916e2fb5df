/*
 * Keeps a view mode in step with a group of toggle buttons, one per mode, plus an insights button.
 * SetDefault and SetMode change the mode from code and check the matching button while
 * BlockUpdates is set, so the checked handler returns early and ModeChanged is not raised. A
 * user's check goes through GenericButton_OnChecked, which reads the buttons back into ViewMode
 * and raises ModeChanged. The insights button acts as a momentary press that raises
 * InsightsClicked.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models.Types;
using Action = System.Action;

namespace Helium.App.UserControls;

public partial class TrackListModeUserControl : UserControl
{
    /// <summary>
    /// Set around changes to IsChecked made from code so that GenericButton_OnChecked ignores them.
    /// SetDefault and SetMode clear it again at their end.
    /// </summary>
    private bool BlockUpdates { get; set; }
    public Action<TrackListModeUserControl> ModeChanged { get; set; }
    
    public Action InsightsClicked { get; set; }
    
    public TracklistViewModes ViewMode { get; set; }
    
    public TrackListModeUserControl()
    {
        InitializeComponent();
        // This sets the mode but checks no button; SetDefault also checks TracklistButton.
        ViewMode = TracklistViewModes.Tracks;
    }
    
    public void SetDefault()
    {
        BlockUpdates = true;
        ViewMode = TracklistViewModes.Tracks;
        TracklistButton.IsChecked = true;
        BlockUpdates = false;
    }
    
    public void SetMode(TracklistViewModes viewMode)
    {
        BlockUpdates = true;
        ViewMode = viewMode;
        
        // A value outside these five cases checks no button, but ViewMode still takes it.
        switch (ViewMode)
        {
            case TracklistViewModes.Tracks:
                TracklistButton.IsChecked = true;
                break;
            
            case TracklistViewModes.Albums:
                AlbumsButton.IsChecked = true;        
                break;
            
            case TracklistViewModes.AlbumDetails:
                AlbumDetailsButton.IsChecked = true;        
                break;
            
            case TracklistViewModes.Cards:
                AlbumCardsButton.IsChecked = true;        
                break;
            
            case TracklistViewModes.Artists:
                ArtistsButton.IsChecked = true;        
                break;
        }
        
        BlockUpdates = false;
    }

    public void SetInsightsVisibility(bool visible)
    {
        InsightsButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
    }

    private void GenericButton_OnChecked(object sender, RoutedEventArgs e)
    {
        if (BlockUpdates)
        {
            return;
        }

        // The first checked button in this order decides the mode. If none is checked, ViewMode
        // keeps its previous value and ModeChanged is still raised.
        if (TracklistButton.IsChecked.GetValueOrDefault())
        {
            ViewMode = TracklistViewModes.Tracks;
            
        } else if (AlbumsButton.IsChecked.GetValueOrDefault())
        {
            ViewMode = TracklistViewModes.Albums;  
            
        } else if (AlbumDetailsButton.IsChecked.GetValueOrDefault())
        {
            ViewMode = TracklistViewModes.AlbumDetails;  
            
        } else if (AlbumCardsButton.IsChecked.GetValueOrDefault())
        {
            ViewMode = TracklistViewModes.Cards;
            
        } else if (ArtistsButton.IsChecked.GetValueOrDefault())
        {
            ViewMode = TracklistViewModes.Artists;  
        }
        
        ModeChanged?.Invoke(this);
    }
    
    private void InsightsButton_OnChecked(object sender, RoutedEventArgs e)
    {
        // Unchecking at once leaves the button ready to be checked, and so to raise
        // InsightsClicked, on the next click.
        InsightsButton.IsChecked = false;
        InsightsClicked?.Invoke();
    }
}
