/*
 * Plain data holder pairing an album id with an integer item type.
 */
namespace Helium.Dal.Core.Repositories
{
    public class DetailAlbumItemTypeHolder
    {
        public int AlbumId { get; set; }
        public int ItemType { get; set; }
    }
}
