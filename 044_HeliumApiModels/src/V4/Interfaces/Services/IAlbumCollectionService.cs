/*
 * Declares the service layer over album collections. GetByAlbum returns SelectableAlbumCollection
 * entries and SetByAlbum takes one request, where the data layer works with album and collection
 * ids.
 */
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.Entities.Request;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IAlbumCollectionService
{
    IEnumerable<AlbumCollection> GetAll();

    IEnumerable<Models.Entities.SelectableAlbumCollection> GetByAlbum(int id);

    void SetByAlbum(AlbumCollectionsForAlbumRequest albumCollectionsForAlbumRequest);

    void Update(AlbumCollectionRequest albumCollectionRequest);

    void Add(string name);

    void Delete(int id);
}
