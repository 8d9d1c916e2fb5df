namespace Helium.App.Models.Types
{
    /// <summary>
    /// An album in a pick list: its id and the text shown for it.
    /// </summary>
    public class HeliumAlbumLight
    {
        public int AlbumId { get; set; }
        public string AlbumName { get; set; }
        public string AlbumArtist { get; set; }

        public override string ToString() => string.IsNullOrEmpty(AlbumArtist) ? AlbumName : $"{AlbumArtist} - {AlbumName}";
    }
}
