/*
 * Declares genre reads: one genre by id, or all genres.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IGenreService
{
    Genre Get(int id);

    IEnumerable<Genre> GetAll();
}
