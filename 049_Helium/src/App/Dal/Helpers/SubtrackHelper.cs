/*
 * Plain mutable holder with no behaviour, carrying a path and file name, disc and track numbers,
 * audio and publishing tag fields, an added date, and an album id and name.
 */
using Helium.App.Dal.Interfaces;

namespace Helium.App.Dal.Helpers
{
    public class SubtrackHelper
    {
       /// <summary>
       /// The string properties have no initial value and stay null until assigned.
       /// </summary>
       public string Path { get; set; }
       public string Filename { get; set; }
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
       /// If never set, AddedDate holds DateTime.MinValue.
       /// </summary>
       public DateTime AddedDate { get; set; }
       public int Albumid { get; set; }
       public string Album { get; set; }

    }
}
