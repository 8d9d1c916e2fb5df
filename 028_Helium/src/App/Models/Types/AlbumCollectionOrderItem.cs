namespace Helium.App.Models.Types
{
    /// <summary>
    /// An album collection's place in the user's order of collections (saved as JSON).
    /// </summary>
    public class AlbumCollectionOrderItem
    {
        public int Id { get; set; }
        public int Order { get; set; }
    }
}
