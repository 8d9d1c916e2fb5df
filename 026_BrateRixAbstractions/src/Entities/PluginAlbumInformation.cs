/*
 * Holds one album as a track-information plug-in returns it: release metadata, ids on several
 * services, artist and label details, and the tracks themselves. The constructor creates empty
 * track and involved-person lists, but ExternalIds, ArtistInformation and LabelInformation start
 * null. Once TrackList is filled and each track's CurrentCd is set, UpdateTotalCDs works out the
 * disc count from the tracks and writes it back into each of them.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BrateRix.Abstractions.Entities
{
    /// <summary>
    /// Shared by albums and tracks. Unknown is 0, so a new object reports Unknown until another
    /// value is set; the other members count up from 1 in declaration order.
    /// </summary>
    public enum PluginReleaseTypes
    {
        Unknown = 0,
        SingleMaxi,
        Album,
        Anthology,
        Bootleg,
        Sampler,
        Soundtrack,
        LivePerformance,
        Compilation,
        AudioBook,
        SoundEffects,
        Video,
        DVD,
        Digital,
        EP,
        Custom1,
        Custom2,
        Custom3,
        Custom4,
        Custom5
    };

    public class PluginAlbumInformation
    {
        public int Id { get; set; }
        public string AlbumPictureURL { get; set; }
        public int FoundPictureSize { get; set; }
        List<PluginTrackInformation> trackList = null;
        /// <summary>
        /// Starts true and changes only through the IsEmpty setter.
        /// </summary>
        bool isEmpty = true;
        /// <summary>
        /// Because both lists are created here, TrackList and InvolvedPersons are empty rather than
        /// null on a new object.
        /// </summary>
        public PluginAlbumInformation()
        {
            trackList = new List<PluginTrackInformation>();
            InvolvedPersons = new List<PluginInvolvedPerson>();
        }
        public bool IsEmpty
        {
            get { return isEmpty; }
            set { isEmpty = value; }
        }
        /// <summary>
        /// CalcTotalCDs returns the highest CurrentCd. For tracks on discs 1, 1 and 2 it returns 2,
        /// which is copied into each track's TotalCds and into TotalCDs.
        /// </summary>
        public void UpdateTotalCDs()
        {
            int iCalcTotalCDs = CalcTotalCDs;
            // If there are no tracks, or every CurrentCd is 0, the tracks keep their own TotalCds,
            // while TotalCDs below still becomes 0.
            if (iCalcTotalCDs > 0)
            {
                // update track info
                foreach (PluginTrackInformation iTrack in trackList)
                    iTrack.TotalCds = iCalcTotalCDs;
            }
            TotalCDs = iCalcTotalCDs;
        }

        public int TotalCDs { get; set; }
        public string Title { get; set; }
        public string SortTitle { get; set; }
        public string Artist { get; set; }
        public string SortArtist { get; set; }
        public string AlbumArtist { get; set; }
        public string PictureFile { get; set; }
        public int ReleaseYear { get; set; }
        public string ReleaseDate { get; set; }
        public string Publisher { get; set; }
        public string CatalogNumber { get; set; }
        public string Composer { get; set; }
        public string MusicBrainzReleaseID { get; set; }
        public string Price { get; set; }
        public string Format { get; set; }
        public string Bitrate { get; set; }
        public string DiscogsURL { get; set; }
        public string SevenDigitalReleaseID { get; set; }
        public List<PluginTrackInformation> TrackList
        {
            get { return trackList; }
            set { trackList = value; }
        }
        public List<PluginInvolvedPerson> InvolvedPersons { get; set; }
        public string CDDrive { get; set; }
        public string ASIN { get; set; }
        public PluginReleaseTypes ReleaseType { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Not created by the constructor; it is null until a dictionary is assigned.
        /// </summary>
        public Dictionary<BrateRix.Abstractions.Entities.Enums.PluginExternalIds, string> ExternalIds { get; set; }
        public int CurrentCD { get; set; }
        public string Series { get; set; }
        public string Genre { get; set; }
        public string Style { get; set; }
        public string Barcode { get; set; }
        public string ResourceUrl { get; set; }
        public PluginArtist ArtistInformation { get; set; }
        public PluginLabelInformation LabelInformation { get; set; }

        /// <summary>
        /// Shows only the title and the two release ids, one per line. An unset value prints as
        /// nothing after its label.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("Title: {0}", Title));
            sb.AppendLine(string.Format("MusicBrainzReleaseID: {0}", MusicBrainzReleaseID));
            sb.AppendLine(string.Format("SevenDigitalReleaseID: {0}", SevenDigitalReleaseID));
            return sb.ToString();
        }
        /// <summary>
        /// Scans every track and keeps the largest CurrentCd, starting from 0, so negative values
        /// never count. If TrackList has been set to null, the loop throws.
        /// </summary>
        private int CalcTotalCDs
        {
            get
            {
                int iCalcResult = 0;
                foreach (PluginTrackInformation iTrackInfo in trackList)
                {
                    if (iTrackInfo.CurrentCd > iCalcResult)
                        iCalcResult = iTrackInfo.CurrentCd;
                }
                return iCalcResult;
            }
        }

    }
}
