/*
 * Holds an album's name and its album artist; both may be null.
 */
namespace Helium.App.Classes;

public class PluginAlbumInfo
{
    public string? AlbumName { get; set; }

    public string? AlbumArtist { get; set; }
}
