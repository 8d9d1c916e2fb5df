/*
 * Describes one track with the tag-style fields a plug-in can supply: titles and artists, disc and
 * track numbers, credits, original-release data, split dates and custom slots.
 * PluginAlbumInformation keeps these in its TrackList, reads CurrentCd to work out the album's
 * disc count, and writes that count back into TotalCds. Musicians and InvolvedPersons start as
 * empty lists; ExternalIds and MultipleArtists start null.
 */
using System.Collections.Generic;
using System.Text;

namespace BrateRix.Abstractions.Entities
{
    public class PluginTrackInformation
    {
        List<PluginInvolvedPerson> mclList = null;
        List<PluginInvolvedPerson> iplList = null;
        /// <summary>
        /// Creating both credit lists here means Musicians and InvolvedPersons are empty, not null,
        /// on a new track; their setters can still replace them with null.
        /// </summary>
        public PluginTrackInformation()
        {
            mclList = new List<PluginInvolvedPerson>();
            iplList = new List<PluginInvolvedPerson>();
        }
        public int Duration { get; set; }
        public string Title { get; set; }
        public string TitleSortOrder { get; set; }
        public string Subtitle { get; set; }
        public string Remix { get; set; }

        /// <summary>
        /// Appends Subtitle and then Remix in parentheses, skipping null or empty parts. Title
        /// "Song", Subtitle "Live" and Remix "Edit" give "Song (Live) (Edit)"; with only the remix
        /// set, the result is "Song (Edit)". A null Title adds nothing, so the result can then
        /// begin with a space.
        /// </summary>
        public string TitleDisplay
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(Title);
                if (!string.IsNullOrEmpty(Subtitle))
                {
                    sb.AppendFormat(" ({0})", Subtitle);
                }
                if (!string.IsNullOrEmpty(Remix))
                {
                    sb.AppendFormat(" ({0})", Remix);
                }
                return sb.ToString();
            }
        }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string AlbumArtist { get; set; }
        public string ArtistSortOrder { get; set; }
        public string Media { get; set; }
        public string Genre { get; set; }
        public int CurrentTrack { get; set; }
        public int TotalTracks { get; set; }
        /// <summary>
        /// PluginAlbumInformation.UpdateTotalCDs takes the highest value of this field across an
        /// album's tracks as the album's disc count.
        /// </summary>
        public int CurrentCd { get; set; }
        /// <summary>
        /// UpdateTotalCDs overwrites this only when the count it computes is above 0.
        /// </summary>
        public int TotalCds { get; set; }
        public int ReleaseYear { get; set; }
        public int RecordingYear { get; set; }
        public string Label { get; set; }
        public string Comment { get; set; }
        public string Language { get; set; }
        public string Bpm { get; set; }
        public string Composer { get; set; }
        public string Lyrics { get; set; }
        public string Custom1 { get; set; }
        public string Custom2 { get; set; }
        public string Custom3 { get; set; }
        public string Custom4 { get; set; }
        public string Custom5 { get; set; }
        public string Lyricist { get; set; }
        public string Produced { get; set; }
        public string Isrc { get; set; }
        public string Copyright { get; set; }
        public string Studio { get; set; }
        public string AlbumSubtitle { get; set; }
        public string PartOfSeries { get; set; }
        public string Custom6 { get; set; }
        public string Custom7 { get; set; }
        public string Custom8 { get; set; }
        public string Custom9 { get; set; }
        public string Custom10 { get; set; }
        public string AlbumVersion { get; set; }
        public string Grouping { get; set; }
        public string Mood { get; set; }
        public string Situation { get; set; }
        public string CatalogNumber { get; set; }
        /// <summary>
        /// Rating and popularity (obscure) on the plug-in's scale; 0 when the plug-in has none.
        /// </summary>
        public double Rating { get; set; }
        public double Obscure { get; set; }
        public string OriginalArtist { get; set; }
        public string OriginalTitle { get; set; }
        public string OriginalLyricist { get; set; }
        /// <summary>
        /// Original, release and recording dates are stored as separate year, month and day ints;
        /// ReleaseYear and RecordingYear above hold the year parts of the latter two. Any part left
        /// unset stays 0.
        /// </summary>
        public int OriginalYear { get; set; }
        public int OriginalDateMonth { get; set; }
        public int OriginalDateDay { get; set; }
        public int ReleaseDateMonth { get; set; }
        public int ReleaseDateDay { get; set; }
        public int RecordingDateMonth { get; set; }
        public int RecordingDateDay { get; set; }
        /// <summary>
        /// Neither this dictionary nor MultipleArtists is created by the constructor, so both are
        /// null until assigned.
        /// </summary>
        public Dictionary<BrateRix.Abstractions.Entities.Enums.PluginExternalIds, string> ExternalIds { get; set; }
        public List<PluginMultipleArtist> MultipleArtists { get; set; }
        /// <summary>
        /// Defaults to PluginReleaseTypes.Unknown, the 0 member.
        /// </summary>
        public PluginReleaseTypes ReleaseType { get; set; }
        /// <summary>
        /// The getter returns the list itself, so adding to it changes this track's credits
        /// directly.
        /// </summary>
        public List<PluginInvolvedPerson> Musicians
        {
            get { return mclList; }
            set { mclList = value; }
        }
        public List<PluginInvolvedPerson> InvolvedPersons
        {
            get { return iplList; }
            set { iplList = value; }
        }
    }
}
