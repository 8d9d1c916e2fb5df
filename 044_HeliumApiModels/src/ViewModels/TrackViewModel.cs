/*
 * Presents one track for display and JSON, storing tag and file fields and building a display name
 * from title, subtitle and remix. Track, disc and disc-total numbers below 1 read back as null,
 * which AlbumViewModel.TotalCds turns into disc 1. The ten custom fields and CdGrouping are left
 * out of the JSON.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Types;

namespace Helium.Api.Models.ViewModels
{
    public class TrackViewModel
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public int AlbumId { get; set; }
        public IEnumerable<MultipleArtist> Artists { get; set; }
        public IEnumerable<TrackGenre> Genres { get; set; }
        public byte Rating { get; set; }
        
        public string Name
        {
            get
            {
                // Example: Title "Song", Subtitle "Live" and Remix "Edit" give "Song (Live)
                // [Edit]"; each part is skipped when null or empty, and a null Title with Subtitle
                // "Live" yields " (Live)".
                var titleWithSubtitle = Title;
                if (!string.IsNullOrEmpty(Subtitle))
                {
                    titleWithSubtitle += $" ({Subtitle})";
                }

                if (!string.IsNullOrEmpty(Remix))
                {
                    titleWithSubtitle += $" [{Remix}]";
                }

                return titleWithSubtitle;
            }
        }
        public string AlbumName { get; set; }

        /// <summary>
        /// The backing field keeps whatever was set, including 0 or negatives; only the getter maps
        /// those to null.
        /// </summary>
        private int? _currentTrack;
        public int? CurrentTrack
        {
            // The pattern "is < 1" matches only non-null values below 1, so 0 or -3 read as null,
            // 5 reads as 5, and null stays null.
            get => _currentTrack is < 1 ? null : _currentTrack;
            set => _currentTrack = value;
        }

        private int? _currentCd;
        public int? CurrentCd
        {
            // Same rule as CurrentTrack; a disc number of 0 therefore counts as disc 1 in the
            // album's disc total.
            get => _currentCd is < 1 ? null : _currentCd;
            set => _currentCd = value;
        }

        private int? _totalCds;
        public int? TotalCds
        {
            get => _totalCds is < 1 ? null : _totalCds;
            set => _totalCds = value;
        }

        public string Bpm { get; set; }
        public string Language { get; set; }
        public bool IsFavourite { get; set; }
        public bool IsSubtrack { get; set; }
        public int SongLength { get; set; }
        public int Bitrate { get; set; }
        public int Offset { get; set; }
        /// <summary>
        /// JsonIgnore keeps Custom1 through Custom10 out of both serialized output and deserialized
        /// input with System.Text.Json.
        /// </summary>
        [JsonIgnore]
        public string Custom1 { get; set; }
        [JsonIgnore]
        public string Custom2 { get; set; }
        [JsonIgnore]
        public string Custom3 { get; set; }
        [JsonIgnore]
        public string Custom4 { get; set; }
        [JsonIgnore]
        public string Custom5 { get; set; }
        [JsonIgnore]
        public string Custom6 { get; set; }
        [JsonIgnore]
        public string Custom7 { get; set; }
        [JsonIgnore]
        public string Custom8 { get; set; }
        [JsonIgnore]
        public string Custom9 { get; set; }
        [JsonIgnore]
        public string Custom10 { get; set; }
        public float Temperature { get; set; }
        public string InitialKey { get; set; }
        public string CdSubtitle { get; set; }
        public int PlayCounter { get; set; }
        public bool ManuallyEnqueued { get; set; }
        public int SortIndex { get; set; }
        public string Artist { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Remix { get; set; }
        public string FileExtension { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public int ReleaseYear { get; set; }
        public int TotalTracks { get; set; }
        public string Comment { get; set; }
        public string CatalogNumber { get; set; }
        /// <summary>
        /// Excluded from JSON in the same way as the custom fields.
        /// </summary>
        [JsonIgnore]
        public string CdGrouping { get; set; }
        public int? LabelId { get; set; }
        public string LabelName { get; set; }
    }
}
