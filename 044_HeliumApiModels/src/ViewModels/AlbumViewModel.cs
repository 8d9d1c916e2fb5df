/*
 * Presents one album by combining stored fields with values computed on each read from its title,
 * artist fields and track list. Properties marked JsonIgnore stay out of the JSON and show up only
 * through derived ones such as Name and HasPicture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Helium.Api.Models.Comparers;
using Helium.Api.Models.Types;

namespace Helium.Api.Models.ViewModels
{
    public class AlbumViewModel
    {
        public int Id { get; set; }
        [JsonIgnore]
        public string Title { get; set; }
        [JsonIgnore]
        public string Subtitle { get; set; }
        /// <summary>
        /// Example: Title "Blue" and Subtitle "Deluxe" give "Blue (Deluxe)"; a null or empty
        /// Subtitle yields Title alone.
        /// </summary>
        public string Name => !string.IsNullOrEmpty(Subtitle) ? Title + " (" + Subtitle + ")" : Title;
        public string AlbumArtist { get; set; }
        public IEnumerable<MultipleAlbumArtist> AlbumArtists { get; set; }
        public bool IsFavourite { get; set; }
        public byte Rating { get; set; }
        [JsonIgnore]
        public string AlbumPicturePath { get; set; }
        public string AlbumLabel { get; set; }
        public bool HasPicture => !string.IsNullOrEmpty(AlbumPicturePath);
        public ReleaseType ReleaseType { get; set; }
        public IEnumerable<TrackViewModel> Tracks { get; set; }
        public int ReleaseYear { get; set; }
        [JsonIgnore]
        public DateTime AddedDate { get; set; }

        public bool IsVariousArtists
        {
            get
            {
                // With tracks present the answer comes only from them: more than one distinct
                // track under the comparer means true. AlbumArtist is checked, ignoring case, only
                // when Tracks is null or empty.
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
                    return true;
                return false;
            }
        }
        /// <summary>
        /// A track without a CD number counts as disc 1, so CD numbers null, 1 and 2 give 2 discs;
        /// null or empty Tracks give 0.
        /// </summary>
        public int TotalCds => Tracks == null || !Tracks.Any() ? 0 : Tracks.Select(t => t.CurrentCd ?? 1).Distinct().Count();
        public int TotalItems { get; set; }
        public int ItemType { get; set; }
        public string Review { get; set; }
    }
}
