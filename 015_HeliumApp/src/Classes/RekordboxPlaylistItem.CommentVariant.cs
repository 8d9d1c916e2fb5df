/*
 * Playlist name, folder id and tracks, settable only during object initialization.
 */
using Helium.Abstractions.Interfaces.Models;


namespace Helium.App.Classes;

public class RekordboxPlaylistItem
{
    public string PlaylistName { get; init; }
    public int FolderId { get; init; }

    public IEnumerable<INeonTrack> Tracks { get; init; }
}
