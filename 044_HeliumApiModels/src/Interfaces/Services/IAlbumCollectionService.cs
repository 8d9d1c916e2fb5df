/*
 * Service layer over album collections. It lists, adds, updates and deletes collections, returns
 * an album's collections as selectable items, and sets an album's collections from one request.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Entities.Response;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Services;

public interface IAlbumCollectionService
{
	IEnumerable<AlbumCollection> GetAll();

	IEnumerable<SelectableAlbumCollection> GetByAlbum(int id);

	void SetByAlbum(AlbumCollectionsForAlbumRequest albumCollectionsForAlbumRequest);

	void Update(AlbumCollectionRequest albumCollectionRequest);

	void Add(string name);

	void Delete(int id);
}
