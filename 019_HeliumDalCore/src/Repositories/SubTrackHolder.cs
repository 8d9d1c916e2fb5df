/*
 * Plain holder grouping a detail id with subtracks, album, album artist and filename strings.
 */
namespace Helium.Dal.Core.Repositories
{
    public class SubtrackHolder
    {
        public int DetailId { get; set; }
        public string Subtracks { get; set; }
        public string Album { get; set; }
        public string AlbumArtist { get; set; }
        public string Filename { get; set; }
    }
}
