/*
 * Describes the track now playing: its title, artists, genres, album view, rating, timing and
 * queue position, plus subtrack details.
 */
using System.Collections.Generic;
using Helium.Api.Models.Types;

namespace Helium.Api.Models.ViewModels
{
    public class NowPlayingViewModel
    {
        public int DetailId { get; set; }
        public string Title { get; set; }
        public List<MultipleArtist> Artists { get; set; }
        public List<TrackGenre> Genres { get; set; }
        public AlbumViewModel Album { get; set; }
        public double Rating { get; set; }
        public int Bpm { get; set; }
        public string Filename { get; set; }
        public double Duration { get; set; }
        public int RecordingYear { get; set; }
        public int ReleaseYear { get; set; }
        public string Situation { get; set; }
        public bool IsFavourite { get; set; }
        public int PlayQueueIndex { get; set; }
        /// <summary>
        /// IsSubtrack, SubtrackIndex, HasSubtracks, SongOffset and ParentCurrentTrack describe how
        /// the track relates to subtracks; they are plain values with no logic tying them together.
        /// </summary>
        public bool IsSubtrack { get; set; }
        public int SubtrackIndex { get; set; }
        public bool HasSubtracks { get; set; }
        public double SongOffset { get; set; }
        public int ParentCurrentTrack { get; set; }
    }
}
