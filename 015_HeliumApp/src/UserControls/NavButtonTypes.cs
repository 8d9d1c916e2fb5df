/*
 * Values are explicit and not in declaration order: MyComputer is 11 and no member uses 4.
 */
namespace Helium.App.UserControls;

public enum NavButtonTypes
{
    MusicExplorer = 0,
    Albums = 1,
    Artists = 2,
    Labels = 3,
    MyComputer = 11,
    Tracks = 5,
    Playlists = 6,
    Genres = 9,
    Years = 10,
    Statistics = 7,
    Search = 8,
    ActiveTrack = 12
}
