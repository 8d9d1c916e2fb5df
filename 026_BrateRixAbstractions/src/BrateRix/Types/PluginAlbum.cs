/*
 * Simple data record holding an album's artist, name and numeric id.
 */
namespace BrateRix.Types
{
    public class PluginAlbum
    {
        public string AlbumArtist { get; set; }
        public string AlbumName { get; set; }
        public int Id { get; set; }
    }
}
