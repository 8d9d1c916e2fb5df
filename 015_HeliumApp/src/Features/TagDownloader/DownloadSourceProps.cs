/*
 * Answers whether a tag download source can supply album artist, barcode and catalog number.
 * Discogs and MusicBrainz always answer true. For External, the engine loads the script named by
 * filename and the answer comes from that script's flags. Any other source answers false.
 */
namespace Helium.App.Features.TagDownloader
{
    public class DownloadSourceProps
    {
        /// <summary>
        /// An invalid script yields the default tuple, so all three flags are false. Each wrapper
        /// below calls this separately, so checking all three properties loads the script three
        /// times.
        /// </summary>
        private static (bool ArtistAlbum, bool Barcode, bool CatalogNumber) ExternalSupportProps(string filename, ITagDownloaderEngine engine)
        {
            var script = engine.GetScript(filename);
            if (!script.ValidScript)
            {
                return new();
            }

            return (script.SupportsAlbumArtist, script.SupportsBarcode, script.SupportsCatalogNumber);
        }

        private static bool ExternalSupportsArtistAlbum(string filename, ITagDownloaderEngine engine)
        {
            return ExternalSupportProps(filename, engine).ArtistAlbum;
        }

        private static bool ExternalSupportsBarcode(string filename, ITagDownloaderEngine engine)
        {
            return ExternalSupportProps(filename, engine).Barcode;
        }

        private static bool ExternalSupportsCatalogNumber(string filename, ITagDownloaderEngine engine)
        {
            return ExternalSupportProps(filename, engine).CatalogNumber;
        }

        /// <summary>
        /// Filename and engine are used only for External; for Discogs and MusicBrainz they are
        /// never touched.
        /// </summary>
        public static bool SupportsArtistAlbum(TagDownloaderSource source, string filename, ITagDownloaderEngine engine)
        {
            return source switch
            {
                TagDownloaderSource.Discogs => true,
                TagDownloaderSource.MusicBrainz => true,
                TagDownloaderSource.External => ExternalSupportsArtistAlbum(filename, engine),
                _ => false
            };
        }

        /// <summary>
        /// Same dispatch as SupportsArtistAlbum, reading the barcode flag for External sources.
        /// </summary>
        public static bool SupportsBarcode(TagDownloaderSource source, string filename, ITagDownloaderEngine engine)
        {
            return source switch
            {
                TagDownloaderSource.Discogs => true,
                TagDownloaderSource.MusicBrainz => true,
                TagDownloaderSource.External => ExternalSupportsBarcode(filename, engine),
                _ => false
            };
        }

        /// <summary>
        /// Same dispatch again, reading the catalog number flag for External sources.
        /// </summary>
        public static bool SupportsCatalogNumber(TagDownloaderSource source, string filename, ITagDownloaderEngine engine)
        {
            return source switch
            {
                TagDownloaderSource.Discogs => true,
                TagDownloaderSource.MusicBrainz => true,
                TagDownloaderSource.External => ExternalSupportsCatalogNumber(filename, engine),
                _ => false
            };
        }
    }
}
