using System;
using Helium.Abstractions.Interfaces.Models;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Models.Types
{
    /// <summary>
    /// One track of the library (a tblDetail row) as the views, the play queue, the caches and the
    /// cast-to code use it. Compiled in Helium.Abstractions (net10.0) so that the libraries that
    /// run on Linux (e.g. Helium.Upnp) can use it.
    /// </summary>
    public class HeliumTrack : INeonTrack
    {
        public string orgy_mmdd { get; set; }
        public string recy_mmdd { get; set; }
        public string rely_mmdd { get; set; }
        public int Rating { get; set; }
        public bool IsFavourite { get; set; }
        public int DetailId { get; set; }
        public int AlbumId { get; set; }
        public string Artist { get; set; }

        /// <summary>
        /// The track's artists (artist_detail rows) in their order, each with its function ("feat.", ",").
        /// </summary>
        public System.Collections.Generic.List<HeliumArtistDetailItem> Artists { get; set; }

        /// <summary>
        /// The artists as one display text ("A feat. B, C"); Artist where the track has no artist list.
        /// </summary>
        public string ArtistString
        {
            get
            {
                if (Artists == null || Artists.Count == 0) return Artist;
                var multipleArtists = new Helium.Abstractions.Models.MultipleArtists();
                foreach (var item in Artists) multipleArtists.AddItem(item.Function, item.Name);
                return multipleArtists.ContentString(false);
            }
        }

        /// <summary>
        /// The title as scrobbled: title, then subtitle and remix in round brackets ("Song (Live) (Remix)").
        /// </summary>
        public string TitleStringLastfm
        {
            get
            {
                var title = string.IsNullOrEmpty(Title) ? "Unknown title" : Title;
                if (!string.IsNullOrEmpty(Subtitle)) title += " (" + Subtitle + ")";
                if (!string.IsNullOrEmpty(Remix)) title += " (" + Remix + ")";
                return title;
            }
        }

        /// <summary>
        /// The title as the track list shows it: title, subtitle in round brackets, remix in square brackets
        /// ("Song (Live) [Remix]", the default template of user column 1).
        /// </summary>
        public string AggregatedTitleString
        {
            get
            {
                var title = Title ?? string.Empty;
                if (!string.IsNullOrEmpty(Subtitle)) title += " (" + Subtitle + ")";
                if (!string.IsNullOrEmpty(Remix)) title += " [" + Remix + "]";
                return title;
            }
        }

        /// <summary>
        /// The release year as shown; empty when the track has none.
        /// </summary>
        public string ReleaseYearString => ReleaseYear > 0 ? ReleaseYear.ToString() : string.Empty;

        /// <summary>
        /// The genre names mapped to the track (tblGenre_x_detail).
        /// </summary>
        public System.Collections.Generic.List<string> Genres { get; set; } = new System.Collections.Generic.List<string>();

        /// <summary>
        /// The user-defined columns of the track list, worked out from the templates in the settings.
        /// </summary>
        public string UserColumn1 { get; set; }
        public string UserColumn2 { get; set; }
        public string UserColumn3 { get; set; }
        public string UserColumn4 { get; set; }
        public string UserColumn5 { get; set; }

        /// <summary>
        /// The BPM as written to a tag ("120.5"); empty when the track has none.
        /// </summary>
        public string BpmString => Bpm > 0 ? Bpm.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty;
        public string Album { get; set; }
        public string Title { get; set; }
        public string Genre { get; set; }
        public string Filename { get; set; }
        public string Path { get; set; }
        public string Subtitle { get; set; }
        public string Remix { get; set; }
        public int RecordingYear { get; set; }
        public int Songlength { get; set; }
        public int Filesize { get; set; }
        public float Bpm { get; set; }
        public int Tags { get; set; }
        public int CurrentTrack { get; set; }
        public int TotalTracks { get; set; }
        public int CurrentCd { get; set; }
        public int TotalCds { get; set; }
        public int VbrCbr { get; set; }
        public int Bitrate { get; set; }
        public int Frequency { get; set; }
        public string Tempo { get; set; }
        public string Mood { get; set; }
        public string Preference { get; set; }
        public string Situation { get; set; }
        public string ArtistSortOrder { get; set; }
        public string TitleSortOrder { get; set; }
        public string AlbumSortOrder { get; set; }
        public int ItemType { get; set; }
        /// <summary>
        /// When the track was put on a playlist (null: not known, the playlist code takes now).
        /// </summary>
        public DateTime? Added { get; set; }
        /// <summary>
        /// Queued by the user rather than by auto-enqueue (the play queue's Manual flag).
        /// </summary>
        public bool ManuallyEnqueued { get; set; }
        public string Comment { get; set; }
        public string Composer { get; set; }
        public string Copyright { get; set; }
        public string EncodedBy { get; set; }
        public string Media { get; set; }
        public string Produced { get; set; }
        public string Publisher { get; set; }
        public int ReleaseYear { get; set; }
        public string SoftwareSettings { get; set; }
        public string Lyricist { get; set; }
        public string AlbumSubtitle { get; set; }
        public string Language { get; set; }
        public string OrgArtist { get; set; }
        public string OrgTitle { get; set; }
        public string OrgLyricist { get; set; }
        public int OrgYear { get; set; }
        public int Pics { get; set; }
        public string BandOrchestra { get; set; }
        public string Conductor { get; set; }
        public int ParentDetailId { get; set; }
        public bool MixMaster { get; set; }
        public int SongOffset { get; set; }
        public int ParentCurrentTrack { get; set; }
        public string AlbumArtist { get; set; }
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
        public int Obscure { get; set; }
        public string Isrc { get; set; }
        public string InitialKey { get; set; }
        public int PlayCounter { get; set; }
        public ReleaseTypes ReleaseType { get; set; }
        public float Temperature { get; set; }
        public string AcoustId { get; set; }
        public bool IgnoreChanges { get; set; }

        /// <summary>
        /// Set while the track is being removed from the library and disk; cleared again when its
        /// file could not be deleted.
        /// </summary>
        public bool MarkedForDelete { get; set; }
        public string AlbumArtistSortOrder { get; set; }
        public double AlbumGain { get; set; }
        public double TrackGain { get; set; }
        public string AlbumVersion { get; set; }
        public string Owner { get; set; }
        public string PartOfSeries { get; set; }
        public string Grouping { get; set; }
        public string CatalogNumber { get; set; }
        public string Lyrics { get; set; }
        public int Quality { get; set; }
        public string Biography { get; set; }
        public int Iterator { get; set; }
        public int Index { get; set; }
        /// <summary>
        /// Position in the play queue (PlayQueueCache.Reindex keeps it equal to Index there).
        /// </summary>
        public int PlayQueueIndex { get; set; }

        /// <summary>
        /// A copy of the track's fields (lists and objects it holds are shared with the original), which a
        /// playlist or queue can index without touching the cached track.
        /// </summary>
        public HeliumTrack Clone() => (HeliumTrack)MemberwiseClone();

        /// <summary>
        /// Tells apart entries of one track in a list (a track queued twice gets two ids).
        /// </summary>
        public System.Guid UniqueId { get; set; } = System.Guid.NewGuid();
        public DateTime AddedDate { get; set; }
        public DateTime LastModified { get; set; }
        public DateTime? LastPlayed { get; set; }
        public bool HasLyrics { get; set; }
        public int BitsPerSample { get; set; }
        public string CdSubtitle { get; set; }
        public bool Edited { get; set; }
        public string GetMultipleArtistString { get; set; }

        /// <summary>
        /// Path and file name joined.
        /// </summary>
        public string FullFilename => System.IO.Path.Combine(Path ?? string.Empty, Filename ?? string.Empty);

        public string ReleaseTypeString => ReleaseType.ToString();

        /// <summary>
        /// The audio file type that ItemType holds, e.g. "MPEG" for 1.
        /// </summary>
        public string FileTypeString => ItemType.ToAudioFileType().ToString();

        /// <summary>The playlists that hold the track, as the file properties list them.</summary>
        public string InPlaylists { get; set; }

        // The track list's column names (the grid's column files and tag tools address the columns by
        // these names); each stands for the field it names.
        public int RelYear { get => ReleaseYear; set => ReleaseYear = value; }
        public int RecYear { get => RecordingYear; set => RecordingYear = value; }
        /// <summary>The popularity column is the track's obscure value.</summary>
        public int Popularity { get => Obscure; set => Obscure = value; }
        public string BandOrch { get => BandOrchestra; set => BandOrchestra = value; }
        public bool Favourite => IsFavourite;
        public int FileSize => Filesize;
        public string FileType => FileTypeString;
        public int Length => Songlength;
        public string FullCd => FullCdString;

        /// <summary>User columns 6 to 10 of the column settings, beside 1 to 5.</summary>
        public string UserColumn6 { get; set; }
        public string UserColumn7 { get; set; }
        public string UserColumn8 { get; set; }
        public string UserColumn9 { get; set; }
        public string UserColumn10 { get; set; }


        /// <summary>The length (seconds) as "m:ss", or "h:mm:ss" from an hour on.</summary>
        public string SongLengthString
        {
            get
            {
                var time = System.TimeSpan.FromSeconds(Songlength < 0 ? 0 : Songlength);
                return time.TotalHours >= 1
                    ? $"{(int)time.TotalHours}:{time.Minutes:00}:{time.Seconds:00}"
                    : $"{time.Minutes}:{time.Seconds:00}";
            }
        }

        public string CurrentTrackString => CurrentTrack > 0 ? CurrentTrack.ToString() : string.Empty;

        /// <summary>The disc a track list groups by ("CD 2").</summary>
        public string CurrentCdString => "CD " + (CurrentCd > 0 ? CurrentCd : 1);

        /// <summary>Disc of discs ("1/2"); the disc alone without a total, empty without a disc.</summary>
        public string FullCdString => CurrentCd <= 0 ? string.Empty : TotalCds > 0 ? $"{CurrentCd}/{TotalCds}" : CurrentCd.ToString();

        /// <summary>Track of tracks ("3/12"); the track alone without a total.</summary>
        public string AggregatedTrackString => CurrentTrack <= 0 ? string.Empty : TotalTracks > 0 ? $"{CurrentTrack}/{TotalTracks}" : CurrentTrack.ToString();

        public string BitrateString => Bitrate > 0 ? $"{Bitrate} kbps" : string.Empty;
        public string QualityString => Quality > 0 ? Quality.ToString() : string.Empty;
        public string ObscureString => Obscure > 0 ? Obscure.ToString() : string.Empty;
        public string LastPlayedTime => LastPlayed.HasValue ? LastPlayed.Value.ToString("g") : string.Empty;

        /// <summary>The genres one after the other ("Rock, Pop"); Genre where the track has no genre list.</summary>
        public string GenreVis => Genres != null && Genres.Count > 0 ? string.Join(", ", Genres) : Genre;

        /// <summary>The rating picture (0 to 10 half stars) the track details show.</summary>
        public string RatingImageString => $"/Images/rating{System.Math.Clamp(Rating, 0, 10)}.png";
    }
}
