namespace Helium.App.Models.Types.DuplicateFinder
{
    /// <summary>
    /// An album row the duplicate finder compares, with the library it came from; CombinedTitle is title and subtitle.
    /// </summary>
    public class Album
    {
        public int AlbumId { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string CombinedTitle { get; set; }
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
    }
}
