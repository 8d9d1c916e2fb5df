/*
 * Carries six settable strings about an album, its artist, picture path, path, version and label,
 * with no logic.
 */
namespace Helium.Dal.Core.Types
{
    public class BasicAlbumData
    {
        public string Album { get; set; }
        public string AlbumArtist { get; set; }
        public string AlbumPicturePath { get; set; }
        public string AlbumPath { get; set; }
        public string AlbumVersion { get; set; }
        public string AlbumLabel { get; set; }
    }
}
