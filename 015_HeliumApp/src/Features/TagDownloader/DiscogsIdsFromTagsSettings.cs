/*
 * Holds the options for writing Discogs data into tags. The settings manager stores them as JSON,
 * and the view model reads them when it writes tags.
 */
using static Helium.App.Models.Helpers.TalrofenHelpers;

namespace Helium.App.Features.TagDownloader
{
    public class DiscogsIdsFromTagsSettings
    {
        public bool ComparePreviewItems { get; set; }
        public bool TakeOnlyExactMatches { get; set; }
        /// <summary>
        /// When set to All, every field is written and the individual Save flags below are ignored.
        /// </summary>
        public DiscogsSaveTypes SaveTypes { get; set; }
        public bool SaveCatalogNumber { get; set; }
        public bool SaveBarcode { get; set; }
        public bool SavePublisher { get; set; }
        public bool SaveGenres { get; set; }
        public bool SaveReleaseType { get; set; }
        public bool SaveReleaseYear { get; set; }
        public bool SaveArtist { get; set; }
        public bool SaveTitle { get; set; }
        public bool SaveRemix { get; set; }
        public bool SaveAlbum { get; set; }
        public bool SavePartOfSeries { get; set; }
        public bool SaveTrack { get; set; }
        public bool SaveCds { get; set; }
    }
}
