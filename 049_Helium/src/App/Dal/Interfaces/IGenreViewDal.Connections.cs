/*
 * Declares the data calls behind a genre's connections: genre ids reached from track ids, a
 * genre's track count, a rename, and ranked top-N lists of artists, labels and years, each paired
 * with a Count member that gives the full number behind the list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Interfaces
{
    /// <summary>
    /// What the genre view shows beside a genre: its tracks, artists, labels and years.
    /// </summary>
    public partial interface IGenreViewDal
    {
        Task<IEnumerable<int>> GetGenreIdsConnectedToDetailIdsAsync(IEnumerable<int> detailIds);
        Task<int> GetNumberOfTracksWithGenreAsync(int genreId);
        /// <summary>
        /// RenameGenre is the only synchronous member and the only one that writes; the new name
        /// comes before the id.
        /// </summary>
        void RenameGenre(string newName, int id);
        Task<List<GenreConnectionArtist>> GetTopArtistsForGenreAsync(int genreId, int topN);
        Task<List<GenreConnectionLabel>> GetTopLabelsForGenreAsync(int genreId, int topN);
        Task<List<GenreConnectionYear>> GetTopYearsForGenreAsync(int genreId, int topN);
        Task<int> CountArtistsForGenreAsync(int genreId);
        Task<int> CountLabelsForGenreAsync(int genreId);
        Task<int> CountYearsForGenreAsync(int genreId);
    }
}
