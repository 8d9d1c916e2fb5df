/*
 * Settable record pairing an album's ID, name, artist, path, version and label with a file name
 * and an IsNew flag; no behaviour.
 */
namespace Helium.Dal.Core.Types
{
    public class UpdateAlbumPictureItem
    {
        public int AlbumId { get; set; }
        public string Album { get; set; }
        public string AlbumArtist { get; set; }
        public string Filename { get; set; }
        public string AlbumPath { get; set; }
        public bool IsNew { get; set; }
        public string AlbumVersion { get; set; }
        public string AlbumLabel { get; set; }
    }
}
