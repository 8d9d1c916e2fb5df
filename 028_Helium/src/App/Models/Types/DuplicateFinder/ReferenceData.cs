namespace Helium.App.Models.Types.DuplicateFinder
{
    /// <summary>
    /// One reference row for the duplicate finder: the item (Id), the type of reference, the referenced id and the track's album.
    /// </summary>
    public class ReferenceData
    {
        public string Id { get; set; }
        public int TypeId { get; set; }
        public int RefId { get; set; }
        public int AlbumId { get; set; }
    }
}
