/*
 * Keeps a row of mode toggle buttons and the ViewMode value in step, in both directions. SetMode
 * checks the button for a mode set from code while BlockUpdates is raised, so the shared Checked
 * handler ignores the events this fires. A user's click runs that handler, which reads back which
 * button is checked, stores the matching mode and raises ModeChanged. The visibility methods only
 * show or collapse single buttons. The insights button is kept apart from the modes and acts as a
 * one-shot push button that raises InsightsClicked.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models.Types;
using Action = System.Action;

namespace Helium.App.UserControls;

/// <summary>
/// The view switch of the artist and album views (thumbnails, cards, split, flow, details), made
/// like <see cref="TrackListModeUserControl"/>: a mode picked by the user raises ModeChanged,
/// a mode set from code does not.
/// </summary>
public partial class ViewTypeControl : UserControl
{
    /// <summary>
    /// True only while SetMode runs, so that the Checked events raised by its IsChecked assignments
    /// are swallowed by GenericButton_OnChecked.
    /// </summary>
    private bool BlockUpdates { get; set; }

    /// <summary>
    /// Invoked only from GenericButton_OnChecked; SetMode, SetDefault and the constructor never
    /// raise it.
    /// </summary>
    public Action ModeChanged { get; set; }

    public Action InsightsClicked { get; set; }

    public ViewModes ViewMode { get; set; }

    public ViewTypeControl()
    {
        InitializeComponent();
        // Only the field starts at Thumbs; no button is touched and ModeChanged is not raised.
        ViewMode = ViewModes.Thumbs;
    }

    public void SetDefault()
    {
        SetMode(ViewModes.Thumbs);
    }

    public void SetMode(ViewModes viewMode)
    {
        BlockUpdates = true;
        ViewMode = viewMode;

        // A mode with no case here changes ViewMode but checks no button.
        switch (ViewMode)
        {
            case ViewModes.Thumbs:
                ThumbsButton.IsChecked = true;
                break;

            case ViewModes.Cards:
                CardsButton.IsChecked = true;
                break;

            case ViewModes.Split:
                SplitButton.IsChecked = true;
                break;

            case ViewModes.Flow:
                FlowButton.IsChecked = true;
                break;

            case ViewModes.Details:
                DetailsButton.IsChecked = true;
                break;

            case ViewModes.AlbumDetails:
                AlbumDetailsButton.IsChecked = true;
                break;
        }

        BlockUpdates = false;
    }

    public void SetAlbumDetailsVisibility(bool visible)
    {
        AlbumDetailsButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
    }

    public void SetInsightsVisibility(bool visible)
    {
        InsightsButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
    }

    public void SetFlowVisibility(bool visible)
    {
        FlowButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
    }

    public void HideDetails()
    {
        DetailsButton.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// The Checked handler shared by the mode buttons. The mode is taken from the first checked
    /// button in this fixed order, so if two were checked the earlier one wins. If none is checked,
    /// ViewMode keeps its old value but ModeChanged is still raised.
    /// </summary>
    private void GenericButton_OnChecked(object sender, RoutedEventArgs e)
    {
        if (BlockUpdates)
        {
            return;
        }

        if (ThumbsButton.IsChecked.GetValueOrDefault())
        {
            ViewMode = ViewModes.Thumbs;
        }
        else if (CardsButton.IsChecked.GetValueOrDefault())
        {
            ViewMode = ViewModes.Cards;
        }
        else if (SplitButton.IsChecked.GetValueOrDefault())
        {
            ViewMode = ViewModes.Split;
        }
        else if (FlowButton.IsChecked.GetValueOrDefault())
        {
            ViewMode = ViewModes.Flow;
        }
        else if (DetailsButton.IsChecked.GetValueOrDefault())
        {
            ViewMode = ViewModes.Details;
        }
        else if (AlbumDetailsButton.IsChecked.GetValueOrDefault())
        {
            ViewMode = ViewModes.AlbumDetails;
        }

        ModeChanged?.Invoke();
    }

    private void InsightsButton_OnChecked(object sender, RoutedEventArgs e)
    {
        // A push button: unchecked at once so that every click raises Checked again.
        InsightsButton.IsChecked = false;
        InsightsClicked?.Invoke();
    }
}
