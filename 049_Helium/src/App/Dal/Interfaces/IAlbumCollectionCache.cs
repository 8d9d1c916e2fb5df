/*
 * Contract for a store of integer-to-string entries that is read directly or replaced whole
 * through Assign.
 */
namespace Helium.App.Dal.Interfaces;

public interface IAlbumCollectionCache
{
    Dictionary<int, string> AlbumsCollections { get; }

    void Assign(Dictionary<int, string> data);
}
