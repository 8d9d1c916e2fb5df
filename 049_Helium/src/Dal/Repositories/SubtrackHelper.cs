/*
 * A plain data holder for one track's file location, disc and track position, album fields, audio
 * properties and release details. It has only get/set auto-properties and no logic, so every value
 * is whatever the code that fills it assigns.
 */
namespace Helium.Dal.Repositories
{
    using System;

    public class SubtrackHelper
    {
        /// <summary>
        /// String properties start as null when never set, not as empty strings.
        /// </summary>
        public String Path
        {
            get;
            set;
        }

        public String Filename
        {
            get;
            set;
        }

        /// <summary>
        /// Int32 properties default to 0 when never assigned, so an unset value cannot be told
        /// apart from a stored 0.
        /// </summary>
        public Int32 CurrentCd
        {
            get;
            set;
        }

        public Int32 TotalCds
        {
            get;
            set;
        }

        public Int32 CurrentTrack
        {
            get;
            set;
        }

        public String AlbumArtist
        {
            get;
            set;
        }

        public Int32 Bitrate
        {
            get;
            set;
        }

        public Int32 Frequency
        {
            get;
            set;
        }

        public String Copyright
        {
            get;
            set;
        }

        public String Media
        {
            get;
            set;
        }

        public String Produced
        {
            get;
            set;
        }

        public String Publisher
        {
            get;
            set;
        }

        public String AlbumSubtitle
        {
            get;
            set;
        }

        public String CatalogId
        {
            get;
            set;
        }

        public String AlbumVersion
        {
            get;
            set;
        }

        public String EncodedBy
        {
            get;
            set;
        }

        public String SoftwareSettings
        {
            get;
            set;
        }

        /// <summary>
        /// DateTime is a value type, so an unset AddedDate holds DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime AddedDate
        {
            get;
            set;
        }

        public Int32 Albumid
        {
            get;
            set;
        }

        public String Album
        {
            get;
            set;
        }
    }
}
