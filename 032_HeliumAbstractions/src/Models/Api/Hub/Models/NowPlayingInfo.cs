/*
 * Snapshot of the track now playing: tag data (artists, album, title, BPM, genre, rating, mood,
 * years, situation, label, release type), its filename and its duration. The subtrack fields
 * (IsSubtrack, HasSubtracks, SubtrackIndex, SongOffset, ParentCurrentTrack) describe a track made
 * of parts. PlayQueueIndex and IsFavourite give its queue place and favourite state.
 */
using System.Collections.Generic;
using ZalreLia.Abstractions.Types;

namespace Helium.Abstractions.Models.Api.Hub.Models
{
    public class NowPlayingInfo
    {
        public int DetailId { get; set; }

        public List<HeliumApiArtist> Artists { get; set; }

        public HeliumApiAlbum Album { get; set; }

        public string Title { get; set; }

        public float Bpm { get; set; }

        public string Filename { get; set; }

        public string Genre { get; set; }

        public int Rating { get; set; }

        public string Mood { get; set; }

        public int RecordingYear { get; set; }

        public int ReleaseYear { get; set; }

        public string Situation { get; set; }

        public string Label { get; set; }

        public ReleaseTypes ReleaseType { get; set; }

        public int SubtrackIndex { get; set; }

        public bool HasSubtracks { get; set; }

        public int Duration { get; set; }

        public int SongOffset { get; set; }

        public int ParentCurrentTrack { get; set; }

        public bool IsSubtrack { get; set; }

        public bool IsFavourite { get; set; }

        public int PlayQueueIndex { get; set; }
    }
}
