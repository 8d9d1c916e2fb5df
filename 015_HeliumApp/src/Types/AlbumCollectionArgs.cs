/*
 * Plain data holder pairing an album id, a collection id and a flag.
 */
namespace Helium.App.Types;

public class AlbumCollectionArgs
{

    public int AlbumId { get; set; }

    public bool IsSet { get; set; }

    public int CollectionId { get; set; }
}
