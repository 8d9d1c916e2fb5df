/*
 * Declares storage access for album collections: listing, adding by name, updating and deleting
 * them, and reading, adding or deleting the collection ids linked to an album.
 */
namespace Helium.Api.Models.V4.Interfaces.Data;

public interface IAlbumCollectionDataAccess
{
    IEnumerable<Api.Models.V4.Entities.AlbumCollection> GetAll();

    ICollection<int> GetByAlbum(int albumId);

    void DeleteByAlbum(int albumId);

    void AddByAlbum(int albumId, int albumCollectionId);

    void Update(Api.Models.Entities.Request.AlbumCollectionRequest albumCollectionRequest);

    void Add(string name);

    void Delete(int id);
}
