/*
 * Track view model as sent to clients: ids, artists, tag values, playback data and ten custom
 * fields. Name is built from Title, Subtitle and Remix on every read. The track and CD numbers
 * hide values below 1 by returning null. TotalCds and CdGrouping are JsonIgnore, and
 * AlbumViewModel.TotalCds reads TotalCds from its first track.
 */
using System.Collections.Generic;
using Helium.Api.Models.V4.Types;
using Newtonsoft.Json;

namespace Helium.Api.Models.V4.ViewModels
{
    public class TrackViewModel
    {
        private int? _currentTrack;

        private int? _currentCd;

        /// <summary>
        /// Appends " (Subtitle)" and then " [Remix]", each only when that value is non-empty. Title
        /// "Song", Subtitle "Edit" and Remix "Club Mix" give "Song (Edit) [Club Mix]", and with
        /// only Remix set the result is "Song [Club Mix]". A null Title contributes nothing.
        /// </summary>
        public string Name
        {
            get
            {
                var subtitle = string.Empty;

                if (!string.IsNullOrEmpty(Subtitle))
                {
                    subtitle = string.Format(" ({0})", Subtitle);
                }

                if (!string.IsNullOrEmpty(Remix))
                {
                    subtitle += string.Format(" [{0}]", Remix);
                }

                return Title + subtitle;
            }
        }

        public int Id { get; set; }

        public int ParentId { get; set; }

        public int AlbumId { get; set; }

        public IEnumerable<MultipleArtist> Artists { get; set; }

        public byte Rating { get; set; }

        public string AlbumName { get; set; }

        public int? CurrentTrack
        {
            // The value is stored as set, and reads turn 0 or negatives into null. Setting 0 reads
            // back null and setting 3 reads back 3. Null stays null because the comparison with
            // null is false.
            get => _currentTrack < 1 ? null : _currentTrack;
            set => _currentTrack = value;
        }

        public int? CurrentCd
        {
            // Same rule as CurrentTrack: values below 1 read as null.
            get => _currentCd < 1 ? null : _currentCd;
            set => _currentCd = value;
        }

        public string Bpm { get; set; }

        public string Language { get; set; }

        public bool IsFavourite { get; set; }

        public bool IsSubtrack { get; set; }

        public int SongLength { get; set; }

        public int Bitrate { get; set; }

        public int Offset { get; set; }

        public string Custom1 { get; set; }

        public string Custom2 { get; set; }

        public string Custom3 { get; set; }

        public string Custom4 { get; set; }

        public string Custom5 { get; set; }

        public string Custom6 { get; set; }

        public string Custom7 { get; set; }

        public string Custom8 { get; set; }

        public string Custom9 { get; set; }

        public string Custom10 { get; set; }

        public bool ManuallyEnqueued { get; set; }

        public int SortIndex { get; set; }

        public string Artist { get; set; }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public string Remix { get; set; }

        [JsonIgnore]
        public int TotalCds { get; set; }

        [JsonIgnore]
        public string CdGrouping { get; set; }
    }
}
