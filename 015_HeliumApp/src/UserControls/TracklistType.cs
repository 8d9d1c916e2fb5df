/*
 * Lists the five track list kinds; Tracks, as value zero, is the default.
 */
namespace Helium.App.UserControls;

public enum TracklistType
{
   Tracks,
   Playlist,
   MusicExplorer,
   MyComputer,
   AlbumDetails
}
