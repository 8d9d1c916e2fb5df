/*
 * One candidate release from a track-information search, passed one at a time to
 * ITrackCallback.TrackUpdateCallback. It holds the text fields a result list can show: title,
 * format, label, catalog number, country, genre, style, barcode and links. Year and Id are both
 * kept as strings.
 */
namespace BrateRix.Abstractions.Entities
{
    public class PluginTrackSearchResult
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Format { get; set; }
        public string Label { get; set; }
        public string CatalogNumber { get; set; }
        public string Year { get; set; }
        public string Details { get; set; }
        public bool IsCompleted { get; set; }
        public int Score { get; set; }
        public bool Exact { get; set; }
        public string Country { get; set; }
        public string Genre { get; set; }
        public string Style { get; set; }
        public string Barcode { get; set; }
        public string ThumbnailUrl { get; set; }
        public string ResourceUrl { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
    }
}
