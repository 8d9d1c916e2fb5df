/*
 * Track-list menu entries with implicit values 0 to 20 in declaration order; Separator is an
 * ordinary value among them, so inserting a member renumbers every later one.
 */
namespace Helium.App.Classes.Menues;

public enum TrackListMenuItems
{
    SetRating,
    
    SetReleaseType,
    
    SetFavourite,
    
    Separator,
    
    TagEditor,
    
    AdvancedTagEditor,
    
    EnqueueNext,
    
    EnqueueLast,
    
    EnqueueAndPlay,
    
    AddToPlaylist,
    
    AddToDefaultPlaylist,
    
    CopyToFolder,
    
    MoveToFolder,
    
    Explore,
    
    MoveFirst,
    
    MoveLast,
    
    MoveUp,
    
    MoveDown,
    
    SelectColumns,
    
    Autosize,
    
    ToggleEditMode
}
