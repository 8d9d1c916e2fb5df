namespace Helium.App.Models.Types
{
    /// <summary>
    /// Totals of the library: tracks, albums, artists, labels, genres and play time in seconds.
    /// </summary>
    public class LibraryStatistics
    {
        public int Tracks { get; set; }
        public int Albums { get; set; }
        public int Artists { get; set; }
        public int Labels { get; set; }
        public int Genres { get; set; }
        public int Playtime { get; set; }
    }
}
