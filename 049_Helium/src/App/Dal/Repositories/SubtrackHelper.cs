/*
 * Holds a flat set of settable values (file location, disc and track numbers, album text fields, a
 * timestamp) with no logic, so callers do all filling and checking.
 */
using System;

namespace Helium.App.Dal.Repositories
{
    public class SubtrackHelper
    {
        public string Path { get; set; }
        public string Filename { get; set; }
        /// <summary>
        /// Nothing keeps CurrentCd at or below TotalCds; both stay 0 until set.
        /// </summary>
        public int CurrentCd { get; set; }
        public int TotalCds { get; set; }
        public int CurrentTrack { get; set; }
        public string AlbumArtist { get; set; }
        public int Bitrate { get; set; }
        public int Frequency { get; set; }
        public string Copyright { get; set; }
        public string Media { get; set; }
        public string Produced { get; set; }
        public string Publisher { get; set; }
        public string AlbumSubtitle { get; set; }
        public string CatalogId { get; set; }
        public string AlbumVersion { get; set; }
        public string EncodedBy { get; set; }
        public string SoftwareSettings { get; set; }
        /// <summary>
        /// An unassigned AddedDate holds DateTime.MinValue.
        /// </summary>
        public DateTime AddedDate { get; set; }
        /// <summary>
        /// Albumid and Album are set separately, and nothing here keeps them consistent.
        /// </summary>
        public int Albumid { get; set; }
        public string Album { get; set; }
    }
}
