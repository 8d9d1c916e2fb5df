/*
 * Holds the tag values parsed from one file or folder name, one string property per tag, plus a
 * Match flag saying whether parsing succeeded. StringToTag.GetResultSet fills the properties by
 * reflection, looking each one up by a template field's Name, so a property is only filled if a
 * field has that exact name. ToXML serializes the whole object with XmlSerializer and returns the
 * XML as a string.
 */
using System.IO;
using System.Xml.Serialization;

namespace Helium.Business.StringToTag.Models
{
    /// <summary>
    /// Contains file parse results
    /// </summary>
    public class ResultSet
    {
        /// <summary>
        /// Marks Match as a status flag rather than a parsed tag value.
        /// </summary>
        [ReflectionIgnore]
        public bool Match { get; set; }
        public string Artist { get; set; }
        public string AlbumArtist { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Remix { get; set; }
        public string Comment { get; set; }
        public string Album { get; set; }
        public string AlbumSubtitle { get; set; }
        /// <summary>
        /// Track, disc and year values are kept as the captured text rather than as numbers, so no
        /// conversion can fail here.
        /// </summary>
        public string CurrentTrack { get; set; }
        public string TotalTracks { get; set; }
        public string CurrentCD { get; set; }
        public string TotalCDs { get; set; }
        public string RecordingYear { get; set; }
        public string ReleaseYear { get; set; }
        public string BPM { get; set; }
        public string Composer { get; set; }
        public string Lyricist { get; set; }
        public string Genre { get; set; }
        public string Mood { get; set; }
        public string Situation { get; set; }
        public string Language { get; set; }
        public string Tempo { get; set; }
        public string Preference { get; set; }
        public string Studio { get; set; }
        public string BandOrchestra { get; set; }
        public string Conductor { get; set; }
        public string PartOfSeries { get; set; }
        public string Media { get; set; }
        public string CatalogNumber { get; set; }
        public string ProducedNotice { get; set; }
        public string Label { get; set; }
        public string Copyright { get; set; }
        public string Grouping { get; set; }
        public string EncodedBy { get; set; }
        public string SoftwareSettings { get; set; }
        public string FileOwner { get; set; }
        public string OriginalArtist { get; set; }
        public string OriginalTitle { get; set; }
        public string OriginalYear { get; set; }
        public string OriginalLyricist { get; set; }
        public string OriginalFilename { get; set; }
        public string FeaturedArtist { get; set; }
        public string ISRC { get; set; }
        public string DELETE { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="ResultSet"/> class.
        /// </summary>
        public ResultSet()
        {
            // Stays false unless GetResultSet matches a template, so a new ResultSet represents a
            // failed parse.
            Match = false;
        }


        /// <summary>
        /// Returns an XML string representing the object
        /// </summary>
        /// <returns></returns>
        public string ToXML()
        {
            // Serializes into memory and reads the stream back as text instead of writing to a
            // file.
            var serializer = new XmlSerializer(GetType());
            var ms = new MemoryStream();
            var sw = new StreamWriter(ms);
            serializer.Serialize(sw, this);
            // StreamWriter buffers its output, so without this flush the stream could still be
            // empty when it is read.
            sw.Flush();
            // The serializer leaves the position at the end of the stream, so it is rewound before
            // ReadToEnd, which would otherwise return an empty string.
            ms.Position = 0;

            string result;

            // Disposing the reader also closes the underlying MemoryStream.
            using (var sr = new StreamReader(ms))
            {
                result = sr.ReadToEnd();
            }

            return result;
        }

    }

    /// <summary>
    /// Ignore property on reflection
    /// </summary>
    public class ReflectionIgnoreAttribute : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReflectionIgnoreAttribute"/> class.
        /// </summary>
        public ReflectionIgnoreAttribute()
        {
        }
    }

}
