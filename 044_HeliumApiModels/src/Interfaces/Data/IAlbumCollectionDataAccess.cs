/*
 * Persists album collections and which albums belong to them. Collections are added by name,
 * updated or deleted, and per-album calls read, remove or add an album's membership links.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Data;

public interface IAlbumCollectionDataAccess
{
	IEnumerable<AlbumCollection> GetAll();

	ICollection<int> GetByAlbum(int albumId);

	void DeleteByAlbum(int albumId);

	void AddByAlbum(int albumId, int albumCollectionId);

	void Update(AlbumCollectionRequest albumCollectionRequest);

	void Add(string name);

	void Delete(int id);
}
