/*
 * Gives a small image button that opens a context menu of track actions. The host binds a track
 * and up to four commands through the dependency properties. Pressing the image opens the menu
 * attached to it, and each menu item runs one command on that track. The item's Tag string picks
 * which command runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;
using TranslationHelper = Helium.App.Helpers.TranslationHelper;


namespace Helium.App.UserControls;


public partial class SmallMoreButtonControl
{
    /// <summary>
    /// The track is passed as the parameter to whichever command a menu item picks.
    /// </summary>
    public static readonly DependencyProperty TrackProperty = DependencyProperty.Register("Track", typeof(HeliumTrack), typeof(SmallMoreButtonControl), new FrameworkPropertyMetadata());
    public static readonly DependencyProperty PlayCommandProperty = DependencyProperty.Register("PlayCommand", typeof(RelayCommand), typeof(SmallMoreButtonControl), new FrameworkPropertyMetadata());
    public static readonly DependencyProperty QueueNextCommandProperty = DependencyProperty.Register("QueueNextCommand", typeof(RelayCommand), typeof(SmallMoreButtonControl), new FrameworkPropertyMetadata());
    public static readonly DependencyProperty QueueLastCommandProperty = DependencyProperty.Register("QueueLastCommand", typeof(RelayCommand), typeof(SmallMoreButtonControl), new FrameworkPropertyMetadata());
    public static readonly DependencyProperty AddToPlaylistCommandProperty = DependencyProperty.Register("AddToPlaylistCommand", typeof(RelayCommand), typeof(SmallMoreButtonControl), new FrameworkPropertyMetadata());
        
    public HeliumTrack Track
    {
        get => (HeliumTrack)GetValue(TrackProperty);
        set => SetValue(TrackProperty, value);
    }

    
    /// <summary>
    /// PlayCommand, QueueNextCommand and QueueLastCommand are called without a null check, so they
    /// must be bound before those items are clicked.
    /// </summary>
    public RelayCommand PlayCommand
    {
        get => (RelayCommand)GetValue(PlayCommandProperty);
        set => SetValue(PlayCommandProperty, value);
    }
    
    public RelayCommand QueueNextCommand
    {
        get => (RelayCommand)GetValue(QueueNextCommandProperty);
        set => SetValue(QueueNextCommandProperty, value);
    }
    
    public RelayCommand QueueLastCommand
    {
        get => (RelayCommand)GetValue(QueueLastCommandProperty);
        set => SetValue(QueueLastCommandProperty, value);
    }
    
    public RelayCommand AddToPlaylistCommand
    {
        get => (RelayCommand)GetValue(AddToPlaylistCommandProperty);
        set => SetValue(AddToPlaylistCommandProperty, value);
    }
    
    
    
    
    public SmallMoreButtonControl()
    {
        InitializeComponent();
    }



    /// <summary>
    /// The Tag of each menu item selects the command: "0" plays, "1" queues next, "2" queues last
    /// and "3" adds to a playlist.
    /// </summary>
    private void RadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        if (sender is not RadMenuItem menuItem)
            return;
        // The hard cast requires every Tag to be a string or null; a null or unknown tag matches
        // no case and does nothing.
        var cmd = (string)menuItem.Tag;
        switch (cmd)
        {
            case "0":
                PlayCommand.Execute(Track);
                break;
            case "1":
                QueueNextCommand.Execute(Track);
                break;
            case "2":
                QueueLastCommand.Execute(Track);
                break;
            case "3":
                // This is the only command allowed to be unbound; when it is null the click is
                // ignored.
                AddToPlaylistCommand?.Execute(Track);
                break;
        }
    }

    /// <summary>
    /// Opening the menu on left-button release means a single click on the image shows the actions
    /// without a right-click.
    /// </summary>
    private void UIElement_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        var btn = sender as Image;
        
        // The menu comes from the RadContextMenu attached to the image in markup, so this handler
        // only works on an Image that has one.
        var rcm = RadContextMenu.GetContextMenu(btn);
        
        // The image is set as the placement target so that Left positions the menu beside it, not
        // beside the mouse.
        rcm.PlacementTarget = btn;
        rcm.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
        
        rcm.IsOpen = true;
    }
}
