/*
 * Holds the tag data for one subtrack of an audio file: artists, titles, disc and track position,
 * and years. It also carries credits, mood and related classifications, length, rating, sort
 * orders, language and ten custom text fields.
 */
using Helium.Abstractions.Models;

namespace Helium.Abstractions.Interfaces
{
    public interface ISubtrack
    {
        string Artist { get; set; }
        string SecondaryArtist { get; set; }
        string Remix { get; set; }
        string Title { get; set; }
        string Subtitle { get; set; }
        /// <summary>
        /// Disc position is held as a current and a total integer, as track position is further
        /// down.
        /// </summary>
        int CurrentCd { get; set; }
        int TotalCds { get; set; }
        int ReleaseYear { get; set; }
        /// <summary>
        /// BPM is kept as a string, unlike the integer year and length fields.
        /// </summary>
        string Bpm { get; set; }
        string Genre { get; set; }
        string Mood { get; set; }
        string Preference { get; set; }
        string Situation { get; set; }
        string Tempo { get; set; }
        string Lyricist { get; set; }
        string Composer { get; set; }
        string Studio { get; set; }
        string ProductionCreditsList { get; set; }
        string MusicianCreditsList { get; set; }
        string BandOrchestra { get; set; }
        string Conductor { get; set; }
        int SongLength { get; set; }
        int Rating { get; set; }
        int DetailId { get; set; }
        int CurrentTrack { get; set; }
        int TotalTracks { get; set; }
        int RecordingYear { get; set; }
        /// <summary>
        /// Unlike Artist and SecondaryArtist, several artists are held together in this one string.
        /// </summary>
        string MultipleArtists { get; set; }
        int Obscure { get; set; }
        int SongOffset { get; set; }

        /// <summary>
        /// Sort-order variants for the title, artist, album artist and album, kept next to the
        /// display fields above.
        /// </summary>
        string TitleSortOrder { get; set; }
        string ArtistSortOrder { get; set; }
        string AlbumArtistSortOrder { get; set; }
        string AlbumSortOrder { get; set; }
        string Language { get; set; }
        string Custom1 { get; set; }
        string Custom2 { get; set; }
        string Custom3 { get; set; }
        string Custom4 { get; set; }
        string Custom5 { get; set; }
        string Custom6 { get; set; }
        string Custom7 { get; set; }
        string Custom8 { get; set; }
        string Custom9 { get; set; }
        string Custom10 { get; set; }
    }
}
