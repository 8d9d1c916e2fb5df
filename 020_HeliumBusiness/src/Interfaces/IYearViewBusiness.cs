/*
 * Declares asynchronous year queries: a year list, limited to filterYears when that is given and
 * null by default, per-year artist, genre and label counts, and the top N artists, genres and
 * labels for one year.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.App.Models.Types;

namespace Helium.Business.Interfaces
{
    public interface IYearViewBusiness
    {
        Task<List<HeliumYear>> GetYearsAsync(IEnumerable<int> filterYears = null);
        Task<int> CountArtistsForYearAsync(int year);
        Task<int> CountGenresForYearAsync(int year);
        Task<int> CountLabelsForYearAsync(int year);
        Task<List<YearConnectionArtist>> GetTopArtistsForYearAsync(int year, int topN);
        Task<List<YearConnectionGenre>> GetTopGenresForYearAsync(int year, int topN);
        Task<List<YearConnectionLabel>> GetTopLabelsForYearAsync(int year, int topN);
    }
}
