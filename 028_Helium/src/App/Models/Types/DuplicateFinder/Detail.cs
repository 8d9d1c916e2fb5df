/*
 * Plain settable holder for one track's tag, file and library values, with no logic; folder Path
 * and Filename are kept apart.
 */
namespace Helium.App.Models.Types.DuplicateFinder
{
    /// <summary>
    /// A track row the duplicate finder compares, with the library it came from.
    /// </summary>
    public class Detail
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Artist { get; set; }
        public int Songlength { get; set; }
        public short Bitrate { get; set; }
        public string Path { get; set; }
        public string Remix { get; set; }
        public string Subtitle { get; set; }
        public string Filename { get; set; }
        public string Album { get; set; }
        public short RelYear { get; set; }
        public string Genre { get; set; }
        public byte Rating { get; set; }
        /// <summary>
        /// The library travels as both id and name, so rows from several libraries can be told
        /// apart and shown.
        /// </summary>
        public int LibraryId { get; set; }
        public string LibraryName { get; set; }
        public string OrgTitle { get; set; }
        public string OrgArtist { get; set; }
    }
}
