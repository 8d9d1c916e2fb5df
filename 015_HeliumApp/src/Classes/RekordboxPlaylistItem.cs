/*
 * Groups a playlist's name, its folder id and its tracks into one object.
 */
using System.Collections.Generic;
using Helium.Abstractions.Interfaces.Models;

namespace Helium.App.Classes;

public class RekordboxPlaylistItem
{
    public string PlaylistName { get; init; }
    public int FolderId { get; init; }
    public IEnumerable<INeonTrack> Tracks { get; init; }
}
