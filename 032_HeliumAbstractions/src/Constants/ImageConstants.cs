/*
 * Constant file names of the placeholder images for albums, artists and labels.
 */
namespace Helium.Abstractions.Constants
{
    public class ImageConstants
    {
        public const string NO_ALBUM = "no-album.jpg";
        public const string NO_ARTIST = "no-artist.jpg";
        public const string NO_LABEL = "no-label.jpg";
    }
}
