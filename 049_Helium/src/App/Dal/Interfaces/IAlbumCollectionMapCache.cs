/*
 * Contract for an id-to-id-list map that can be replaced whole and checked for a key.
 */
namespace Helium.App.Dal.Interfaces;

public interface IAlbumCollectionMapCache
{
    Dictionary<int, List<int>> AlbumCollectionMap { get; }

    void Assign(Dictionary<int, List<int>> data);

    bool Exists(int id);
}
