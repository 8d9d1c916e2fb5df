/*
 * Album candidate in a duplicate group; the base class's Id and ItemPath map onto AlbumId and
 * AlbumPath.
 */
namespace Helium.App.Models.Types.DuplicateFinder
{
    /// <summary>
    /// An album row of a duplicate group; SourceTitle is the album's title with its subtitle.
    /// </summary>
    public class AlbumMatchItem : AbstractMatchItem
    {
        public override int Id => AlbumId;
        public override string ItemPath => AlbumPath;
        public int AlbumId { get; set; }
        public string SourceTitle { get; set; }
        public string Title { get; set; }
        public string AlbumArtist { get; set; }
        public int AlbumItems { get; set; }
        public int AlbumLength { get; set; }
        public int AlbumSize { get; set; }
        public byte ReleaseType { get; set; }
        public int ReleaseYear { get; set; }
        public string PartOfSeries { get; set; }
        public int AlbumNumberOfDiscs { get; set; }
        public string AlbumPath { get; set; }
        public int Bitrate { get; set; }
        public int LibraryId { get; set; }
        public string LibraryName { get; set; }

        /// <summary>
        /// Joins id, album artist, title, item count, length, path and match rating in that order
        /// with the given character. For example, with ';', album 12 holding 10 items gives a line
        /// that starts "12;", has "10" in the fourth field and ends with the rating. Values are
        /// inserted as they are.
        /// </summary>
        public override string GetItemString(char splitterChar)
            => $"{AlbumId}{splitterChar}{AlbumArtist}{splitterChar}{Title}{splitterChar}{AlbumItems}{splitterChar}{AlbumLength}{splitterChar}{AlbumPath}{splitterChar}{MatchRating}";
    }
}
