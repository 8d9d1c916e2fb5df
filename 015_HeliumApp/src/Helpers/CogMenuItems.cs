namespace Helium.App.Helpers;

/// <summary>
/// Entries of the playlists page's cog menu (MenuBuilder.BuildActionPlsMenu/BuildActionSmpMenu);
/// the items carry them as ints.
/// </summary>
public enum CogMenuItems
{
    NewPlaylist,
    NewPlaylistFolder,
    ImportPlaylists,
    ExportPlaylists,
    PullPlaylistFromSpotify,
    NewSmartPlaylist,
    NewSmarPlstFolder
}
