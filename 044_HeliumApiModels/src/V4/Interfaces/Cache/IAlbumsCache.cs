/*
 * Declares an asynchronous album cache. It returns album view models singly or as lists paired
 * with an integer, and has a parameterless Invalidate.
 */
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Models.V4.Interfaces.Cache;

public interface IAlbumsCache
{
    Task<Tuple<IEnumerable<AlbumViewModel>, int>> GetByIdList(ICollection<int> idList);

    Task<Tuple<IEnumerable<AlbumViewModel>, int>> GetAll();

    void Invalidate();

    Task<AlbumViewModel> Get(int id);
}
