/*
 * Lists genres and their letters, and counts genres across a given set of album ids.
 */
using Helium.Api.Models.Entities;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Data;

public interface IGenreDataAccess
{
    IEnumerable<Genre> GetAll();

	IEnumerable<string> GetLetters();

	IEnumerable<GenreCount> GetGenreBreakdownByAlbumIds(IEnumerable<int> albumIds);
}
