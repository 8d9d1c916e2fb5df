namespace Helium.App.Models.Types
{
    /// <summary>
    /// An album collection as the album view lists it: its id and the name shown.
    /// </summary>
    public class AlbumCollectionItem
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
    }
}
