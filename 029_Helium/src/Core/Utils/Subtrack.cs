/*
 * Holds the tag fields of one track inside a larger file and turns the filled-in ones into a
 * sequence of XML elements. ToXml writes one element per non-empty string and per positive number,
 * named by the MID_ constants, and always writes Rating and Obscure. The output has no root
 * element: SubtrackManager.ToXml wraps each fragment in Track and Tracks elements, and
 * SubtrackManager.ParseXml reads the same element names back. SongOffset, Lyrics, Language,
 * AlbumArtist, DetailId, CurrentTrack, TotalTracks and the Custom fields are never written by
 * ToXml.
 */
using System;
using System.Xml.Linq;
using Helium.Abstractions.Interfaces;
using Helium.Core.Utils.Extensions;

namespace Helium.Core.Utils
{
    public class Subtrack : ISubtrack
    {
        public string Artist { get; set; }
        public string SecondaryArtist { get; set; }
        public string Remix { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        /// <summary>
        /// A value of 0 or below is left out of the XML; ParseXml stores -1 when the element is
        /// missing.
        /// </summary>
        public int CurrentCd { get; set; }
        public int TotalCds { get; set; }
        /// <summary>
        /// Same rule as CurrentCd; ParseXml also maps an empty element to -1.
        /// </summary>
        public int ReleaseYear { get; set; }
        /// <summary>
        /// Kept as a string, so ParseXml copies it without number parsing and ToXml skips it only
        /// when empty.
        /// </summary>
        public string Bpm { get; set; }
        public string Genre { get; set; }
        public string Mood { get; set; }
        public string Preference { get; set; }
        public string Situation { get; set; }
        public string Tempo { get; set; }
        public string Lyricist { get; set; }
        public string Composer { get; set; }
        public string Studio { get; set; }
        public string ProductionCreditsList { get; set; }
        public string MusicianCreditsList { get; set; }
        public string BandOrchestra { get; set; }
        public string Conductor { get; set; }
        /// <summary>
        /// Written only when positive; SubtrackManager.SubtrackIndex uses it as the end of the
        /// first track's range.
        /// </summary>
        public int SongLength { get; set; }
        /// <summary>
        /// Always written, even at 0 or -1; GetAverageRating in SubtrackManager ignores values of 0
        /// or below.
        /// </summary>
        public int Rating { get; set; }
        public int DetailId { get; set; }
        public int CurrentTrack { get; set; }
        public int TotalTracks { get; set; }
        public int RecordingYear { get; set; }
        public string MultipleArtists { get; set; }
        /// <summary>
        /// Always written, like Rating; ParseXml gives -1 when the element is missing or empty.
        /// </summary>
        public int Obscure { get; set; }
        /// <summary>
        /// Neither written by ToXml nor set by ParseXml; SubtrackManager.SubtrackIndex reads it as
        /// the start of each track.
        /// </summary>
        public int SongOffset { get; set; }
        public string TitleSortOrder { get; set; }
        public string ArtistSortOrder { get; set; }
        public string AlbumArtistSortOrder { get; set; }
        public string AlbumSortOrder { get; set; }
        public string Language { get; set; }
        public string Lyrics { get; set; }
        public string AlbumArtist { get; set; }
        /// <summary>
        /// Custom1 through Custom10 have no element name and never appear in the XML.
        /// </summary>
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

        /// <summary>
        /// Element names used by ToXml; each must equal the literal name ParseXml looks for, or the
        /// field is lost on a round trip.
        /// </summary>
        private const string MID_ARTIST = "Artist";
        private const string MID_TITLE = "Title";
        private const string MID_REMIX = "Remix";
        private const string MID_FEATUREDARTIST = "FeaturedArtist";
        private const string MID_SUBTITLE = "Subtitle";
        private const string MID_CURRENTCD = "CurrentCD";
        private const string MID_TOTALCD = "TotalCD";
        private const string MID_RELEASEYEAR = "ReleaseYear";
        private const string MID_BPM = "BPM";
        private const string MID_SONGLENGTH = "SongLength";
        private const string MID_GENRE = "Genre";
        private const string MID_MOOD = "Mood";
        private const string MID_PREFERENCE = "Preference";
        private const string MID_SITUATION = "Situation";
        private const string MID_TEMPO = "Tempo";
        private const string MID_LYRICIST = "Lyricist";
        private const string MID_COMPOSER = "Composer";
        private const string MID_BAND = "Band";
        private const string MID_CONDUCTOR = "Conductor";
        private const string MID_PRODCREDS = "ProductionCredits";
        private const string MID_MUSICCREDS = "MusicianCredits";
        private const string MID_RATING = "Rating";
        private const string MID_STUDIO = "Studio";
        private const string MID_RECORDING_YEAR = "RecordingYear";
        private const string MID_MULTIPLE_ARTISTS = "MultipleArtists";
        private const string MID_OBSCURE = "Obscure";
        private const string MID_TITLE_SO = "TitleSortOrder";
        private const string MID_ARTIST_SO = "ArtistSortOrder";
        private const string MID_ALBUM_ARTIST_SO = "AlbumArtistSortOrder";
        private const string MID_ALBUM_SO = "AlbumSortOrder";

        /// <summary>
        /// XElement escapes the text, so for name Title and value A&amp;B the result is
        /// &lt;Title&gt;A&amp;amp;B&lt;/Title&gt;, and the fragment stays valid XML.
        /// </summary>
        private string xmlConvert(string name, string value)
        {
            var e = new XElement(name, value);
            return e.ToString();
        }

        /// <summary>
        /// The number becomes the element text, for example &lt;Rating&gt;3&lt;/Rating&gt;.
        /// </summary>
        private string xmlConvert(string name, int value)
        {
            var e = new XElement(name, value);
            return e.ToString();
        }

        /// <summary>
        /// Produces one element per line with no enclosing root, so the result is a fragment, not a
        /// full document.
        /// </summary>
        public string ToXml
        {
            get
            {
                // Element names here must match the names ParseXml reads back. SecondaryArtist is
                // written as the FeaturedArtist element.
                var sb = new System.Text.StringBuilder();
                if (!string.IsNullOrEmpty(Artist)) sb.AppendLine(xmlConvert(MID_ARTIST, Artist));
                if (!string.IsNullOrEmpty(SecondaryArtist)) sb.AppendLine(xmlConvert(MID_FEATUREDARTIST, SecondaryArtist));
                if (!string.IsNullOrEmpty(MultipleArtists)) sb.AppendLine(xmlConvert(MID_MULTIPLE_ARTISTS, MultipleArtists));
                // Numeric fields are skipped at 0 and below, which also drops the -1 that ParseXml
                // stores for a missing number, so a round trip gives -1 again.
                if ((RecordingYear) > 0) sb.AppendLine(xmlConvert(MID_RECORDING_YEAR, RecordingYear));
                if (!string.IsNullOrEmpty(Remix)) sb.AppendLine(xmlConvert(MID_REMIX, Remix));
                if (!string.IsNullOrEmpty(Title)) sb.AppendLine(xmlConvert(MID_TITLE, Title));
                if (!string.IsNullOrEmpty(Subtitle)) sb.AppendLine(xmlConvert(MID_SUBTITLE, Subtitle));
                if ((CurrentCd) > 0) sb.AppendLine(xmlConvert(MID_CURRENTCD, CurrentCd));
                if ((TotalCds) > 0) sb.AppendLine(xmlConvert(MID_TOTALCD, TotalCds));
                if ((ReleaseYear) > 0) sb.AppendLine(xmlConvert(MID_RELEASEYEAR, ReleaseYear));
                if (!string.IsNullOrEmpty(Bpm)) sb.AppendLine(xmlConvert(MID_BPM, Bpm));
                if (!string.IsNullOrEmpty(Genre)) sb.AppendLine(xmlConvert(MID_GENRE, Genre));
                if (!string.IsNullOrEmpty(Mood)) sb.AppendLine(xmlConvert(MID_MOOD, Mood));
                if (!string.IsNullOrEmpty(Preference)) sb.AppendLine(xmlConvert(MID_PREFERENCE, Preference));
                if (!string.IsNullOrEmpty(Situation)) sb.AppendLine(xmlConvert(MID_SITUATION, Situation));
                if (!string.IsNullOrEmpty(Tempo)) sb.AppendLine(xmlConvert(MID_TEMPO, Tempo));
                if (!string.IsNullOrEmpty(Lyricist)) sb.AppendLine(xmlConvert(MID_LYRICIST, Lyricist));
                if (!string.IsNullOrEmpty(Composer)) sb.AppendLine(xmlConvert(MID_COMPOSER, Composer));
                if (!string.IsNullOrEmpty(Studio)) sb.AppendLine(xmlConvert(MID_STUDIO, Studio));
                if (!string.IsNullOrEmpty(ProductionCreditsList)) sb.AppendLine(xmlConvert(MID_PRODCREDS, ProductionCreditsList));
                if (!string.IsNullOrEmpty(MusicianCreditsList)) sb.AppendLine(xmlConvert(MID_MUSICCREDS, MusicianCreditsList));
                if (!string.IsNullOrEmpty(BandOrchestra)) sb.AppendLine(xmlConvert(MID_BAND, BandOrchestra));
                if (!string.IsNullOrEmpty(Conductor)) sb.AppendLine(xmlConvert(MID_CONDUCTOR, Conductor));
                if ((SongLength) > 0) sb.AppendLine(xmlConvert(MID_SONGLENGTH, SongLength));
                if (!string.IsNullOrEmpty(TitleSortOrder)) sb.AppendLine(xmlConvert(MID_TITLE_SO, TitleSortOrder));
                if (!string.IsNullOrEmpty(ArtistSortOrder)) sb.AppendLine(xmlConvert(MID_ARTIST_SO, ArtistSortOrder));
                if (!string.IsNullOrEmpty(AlbumArtistSortOrder)) sb.AppendLine(xmlConvert(MID_ALBUM_ARTIST_SO, AlbumArtistSortOrder));
                if (!string.IsNullOrEmpty(AlbumSortOrder)) sb.AppendLine(xmlConvert(MID_ALBUM_SO, AlbumSortOrder));
                // Rating and Obscure have no guard, so a subtrack with nothing else set still
                // yields these two elements.
                sb.AppendLine(xmlConvert(MID_RATING, Rating));
                sb.AppendLine(xmlConvert(MID_OBSCURE, Obscure));
                // TrimEnd drops the final line break, so the caller's AppendLine does not add a
                // blank line.
                return sb.ToString().TrimEnd();
            }
        }
    }
}
