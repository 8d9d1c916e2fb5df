/*
 * Lists five tracklist kinds; Tracks is member zero, so an unset value is Tracks.
 */
namespace Helium.App.UserControls.Views;

public enum TracklistType
{
    Tracks,
    Playlist,
    MusicExplorer,
    MyComputer,
    AlbumDetails
}
