/*
 * Declares synchronous genre lookup by id and a full genre listing.
 */
using Helium.Api.Models.Entities;

namespace Helium.Api.Models.Interfaces.Services;

public interface IGenreService
{
    Genre Get(int id);
    IEnumerable<Genre> GetAll();
}
