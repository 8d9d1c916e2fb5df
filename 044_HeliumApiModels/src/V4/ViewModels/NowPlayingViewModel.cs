/*
 * State of the track now playing: its detail id, title, artists, album view and tag values. It
 * also holds the play queue index and subtrack data such as the subtrack index, song offset and
 * parent track number.
 */
using System.Collections.Generic;
using Helium.Api.Models.V4.Types;

namespace Helium.Api.Models.V4.ViewModels
{
    public class NowPlayingViewModel
    {
        public int DetailId { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Items are MultipleArtist, whose DetailId and Order are JsonIgnore, so Newtonsoft.Json
        /// output gives only ArtistId, Function and Name.
        /// </summary>
        public List<MultipleArtist> Artists { get; set; }

        public AlbumViewModel Album { get; set; }

        public string Genre { get; set; }

        public double Rating { get; set; }

        public int Bpm { get; set; }

        public string Filename { get; set; }

        public double Duration { get; set; }

        public int RecordingYear { get; set; }

        public int ReleaseYear { get; set; }

        public string Situation { get; set; }

        public bool IsFavourite { get; set; }

        public int PlayQueueIndex { get; set; }

        public bool IsSubtrack { get; set; }

        public int SubtrackIndex { get; set; }

        public bool HasSubtracks { get; set; }

        public double SongOffset { get; set; }

        public int ParentCurrentTrack { get; set; }
    }
}
