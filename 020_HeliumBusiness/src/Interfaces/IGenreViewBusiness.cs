using Helium.App.Models.Types;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Business.Interfaces
{
    public interface IGenreViewBusiness
    {

        List<HeliumGenre> GetGenres();
        List<HeliumStyle> GetStyles();

        /// <summary>
        /// Returns only genres assigned to the given style.
        /// </summary>
        List<HeliumGenre> GetGenresForStyle(HeliumStyle style);

        void CreateStyle(string styleName);

        void DeleteStyle(HeliumStyle style);

        /// <summary>
        /// Renames by id, so the style object itself is not needed.
        /// </summary>
        void RenameStyle(string newName, int id);

        /// <summary>
        /// Moves every genre id in the list under the given style.
        /// </summary>
        void MoveGenresToStyle(List<int> genres, int styleId);

        /// <summary>
        /// Maps detail ids to the distinct genre ids linked to them.
        /// </summary>
        Task<IEnumerable<int>> GetGenreIdsConnectedToDetailIdsAsync(IEnumerable<int> detailIds);

        Task<int> GetNumberOfTracksWithGenreAsync(int genreId);
        void RenameGenre(string newName, int id);

        // Top N artists for a genre
        Task<List<GenreConnectionArtist>> GetTopArtistsForGenreAsync(int genreId, int topN);

        // Top N labels for a genre
        Task<List<GenreConnectionLabel>> GetTopLabelsForGenreAsync(int genreId, int topN);

        // Top N years for a genre
        Task<List<GenreConnectionYear>> GetTopYearsForGenreAsync(int genreId, int topN);

        // Count distinct counterpart entities for a genre
        Task<int> CountArtistsForGenreAsync(int genreId);
        /// <summary>
        /// Counts distinct labels, not tracks, for the genre.
        /// </summary>
        Task<int> CountLabelsForGenreAsync(int genreId);
        /// <summary>
        /// Counts distinct years in which the genre appears.
        /// </summary>
        Task<int> CountYearsForGenreAsync(int genreId);

    }
}
