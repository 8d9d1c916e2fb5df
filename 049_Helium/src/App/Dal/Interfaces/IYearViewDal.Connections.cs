using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Interfaces
{
    /// <summary>
    /// What the year view shows beside a release year: its artists, genres and labels.
    /// </summary>
    public partial interface IYearViewDal
    {
        Task<int> CountArtistsForYearAsync(int year);
        Task<int> CountGenresForYearAsync(int year);
        Task<int> CountLabelsForYearAsync(int year);
        Task<List<YearConnectionArtist>> GetTopArtistsForYearAsync(int year, int topN);
        Task<List<YearConnectionGenre>> GetTopGenresForYearAsync(int year, int topN);
        Task<List<YearConnectionLabel>> GetTopLabelsForYearAsync(int year, int topN);
    }
}
