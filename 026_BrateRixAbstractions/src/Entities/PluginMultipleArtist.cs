namespace BrateRix.Abstractions.Entities
{
    /// <summary>
    /// One of several artists credited on an entry; OrderNumber places it in the credit list.
    /// </summary>
    public class PluginMultipleArtist
    {
        /// <summary>
        /// Parameterless constructor that sets nothing, so every property starts at its default.
        /// </summary>
        public PluginMultipleArtist()
        {

        }

        /// <summary>
        /// Gets or sets the order number of the multiple artist.
        /// </summary>
        public int OrderNumber { get; set; }

        /// <summary>
        /// Gets or sets the artist name.
        /// </summary>
        public string Artist { get; set; }

        /// <summary>
        /// Gets or sets the artist sort name.
        /// </summary>
        public string? ArtistSortOrder { get; set; }

        /// <summary>
        /// Gets or sets the artist function.
        /// </summary>
        public string? ArtistFunction { get; set; }

        /// <summary>
        /// Gets or sets the Discogs artist ID.
        /// </summary>
        public string DiscogsArtistId { get; set; }
    }
}
