/*
 * Declares reads of all genres and of their letters.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces.Data;

public interface IGenreDataAccess
{
    IEnumerable<Genre> GetAll();
    IEnumerable<string> GetLetters();
}
