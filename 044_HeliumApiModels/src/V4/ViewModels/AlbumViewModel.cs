/*
 * View model for one album as sent to clients. The derived Name and HasPicture take the place of
 * the JsonIgnore Title, Subtitle and picture path. The various-artists flag, the
 * multiple-album-artists flag and the CD count are worked out from Tracks and AlbumArtists on
 * every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helium.Api.Models.V4.Comparers;
using Helium.Api.Models.V4.Types;
using Newtonsoft.Json;

namespace Helium.Api.Models.V4.ViewModels
{
    public class AlbumViewModel
    {
        public int Id { get; set; }

        /// <summary>
        /// Gives Title alone when Subtitle is null or empty. Otherwise Title "X" with Subtitle
        /// "Live" gives "X (Live)".
        /// </summary>
        public string Name => string.IsNullOrEmpty(Subtitle) ? Title : Title + " (" + Subtitle + ")";

        [JsonIgnore]
        public string Title { get; set; }

        [JsonIgnore]
        public string Subtitle { get; set; }

        public string AlbumArtist { get; set; }

        public IEnumerable<MultipleAlbumArtist> AlbumArtists { get; set; }

        [JsonIgnore]
        public string AlbumPicturePath { get; set; }

        public bool IsFavourite { get; set; }

        public byte Rating { get; set; }

        [JsonIgnore]
        public DateTime AddedDate { get; set; }

        public bool HasPicture => !string.IsNullOrEmpty(AlbumPicturePath);

        public ReleaseType ReleaseType { get; set; }

        public IEnumerable<TrackViewModel> Tracks { get; set; }

        public int ReleaseYear { get; set; }

        public bool IsVariousArtists
        {
            get
            {
                // When tracks are present, the album counts as various artists if
                // TrackViewModelArtistEqualityComparer finds more than one distinct track. Only
                // when there are no tracks does the AlbumArtist text "Various artists", compared
                // ignoring case, decide.
                if (Tracks != null && Tracks.Any())
                {
                    return Tracks.Distinct(new TrackViewModelArtistEqualityComparer()).Count() > 1;
                }

                return AlbumArtist != null && AlbumArtist.Equals("Various artists", StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool HasMultipleAlbumArtists
        {
            get
            {
                if (AlbumArtists != null && AlbumArtists.Count() > 1)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Taken from the first track's TotalCds. It is 0 when Tracks is null or empty.
        /// </summary>
        public int TotalCds => Tracks == null || !Tracks.Any() ? 0 : Tracks.First().TotalCds;
    }
}
