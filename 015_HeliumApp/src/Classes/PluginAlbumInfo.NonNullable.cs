/*
 * Mutable holder for an album name and its album artist.
 */
namespace Helium.App.Classes;

public class PluginAlbumInfo
{
    public string AlbumName { get; set; }

    public string AlbumArtist { get; set; }
}
