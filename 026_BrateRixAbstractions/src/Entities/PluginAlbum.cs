namespace BrateRix.Abstractions.Entities
{
    /// <summary>
    /// Album data passed between the host and plugins; the catalogue fields are nullable and may be
    /// absent.
    /// </summary>
    public class PluginAlbum
    {
        /// <summary>
        /// Gets or sets the name of the album artist.
        /// </summary>
        public string AlbumArtist { get; set; }

        /// <summary>
        /// Gets or sets the name of the album.
        /// </summary>
        public string AlbumName { get; set; }

        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the catalog number of the album.
        /// </summary>
        public string? CatalogNumber { get; set; }

        /// <summary>
        /// Gets or sets the barcode of the album.
        /// </summary>
        public string? Barcode { get; set; }

        /// <summary>
        /// Gets or sets the Discogs release ID for this album.
        /// </summary>
        public string? DiscogsReleaseId { get; set; }
    }
}
