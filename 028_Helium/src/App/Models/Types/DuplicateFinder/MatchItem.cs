/*
 * Track candidate in a duplicate group; the base class's Id and ItemPath map onto DetailId and
 * Path.
 */
namespace Helium.App.Models.Types.DuplicateFinder
{
    /// <summary>
    /// A track row of a duplicate group; SourceTitle is the text the track was grouped by.
    /// </summary>
    public class MatchItem : AbstractMatchItem
    {
        public override int Id => DetailId;
        public override string ItemPath => Path;
        public int DetailId { get; set; }
        public string SourceTitle { get; set; }
        public string Title { get; set; }
        public string Artist { get; set; }
        public int SongLength { get; set; }
        public short Bitrate { get; set; }
        public string Path { get; set; }
        public string Filename { get; set; }
        public string Album { get; set; }
        public short Year { get; set; }
        public string Genre { get; set; }
        public byte Rating { get; set; }
        public int LibraryId { get; set; }
        public string LibraryName { get; set; }

        /// <summary>
        /// The path field joins folder and file name, taking null parts as empty: "C:\Music" and
        /// "a.mp3" give "C:\Music\a.mp3", and a null Path leaves just "a.mp3". System.IO.Path is
        /// written in full because the Path property would otherwise be found first.
        /// </summary>
        public override string GetItemString(char splitterChar)
            => $"{DetailId}{splitterChar}{Artist}{splitterChar}{Title}{splitterChar}{Album}{splitterChar}{SongLength}{splitterChar}{Bitrate}{splitterChar}{System.IO.Path.Combine(Path ?? string.Empty, Filename ?? string.Empty)}{splitterChar}{MatchRating}";
    }
}
