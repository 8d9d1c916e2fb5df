/*
 * Kinds of source a track list can show.
 */
namespace Helium.App.Views
{
    public enum TracklistType
    {
        Tracks,
        Playlist,
        MusicExplorer,
        MyComputer
    }
}
