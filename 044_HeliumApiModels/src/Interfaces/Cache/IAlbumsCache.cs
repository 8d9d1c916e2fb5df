/*
 * Serves album view models asynchronously from a cache. List reads pair the albums with an int,
 * and Invalidate discards the cached albums.
 */
using Helium.Api.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Api.Models.Interfaces.Cache;

public interface IAlbumsCache
{
	Task<Tuple<IEnumerable<AlbumViewModel>, int>> GetByIdList(ICollection<int> idList);

	Task<Tuple<IEnumerable<AlbumViewModel>, int>> GetAll();

	void Invalidate();

	Task<AlbumViewModel> Get(int id);
}
