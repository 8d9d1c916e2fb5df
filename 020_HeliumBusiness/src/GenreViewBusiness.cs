/*
 * Serves genre and style data from the shared static genre and style caches and keeps those caches
 * in step with the data store. Read methods build new lists from the caches without calling the
 * store. Each mutating method calls the data-access layer first and then updates the matching
 * cache entries in place. GetGenres uses the active-genre set only as UpdateGlobalFilter last
 * loaded it, so that method must run after the global filter changes. Statistics calls pass
 * straight through to the data-access layer.
 */
using Helium.App.Dal.Interfaces;
using Helium.Business.Interfaces;
using Helium.App.Interfaces;
using Helium.Business.Caches;
using Helium.Models;
using Helium.App.Models.Types;
using Helium.App.Models;
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Interfaces;
namespace Helium.Business
{
    public class GenreViewBusiness : IGenreViewBusiness
    {
        /// <summary>
        /// Mutating methods write here before touching the caches, so if the call throws, the
        /// caches stay unchanged.
        /// </summary>
        private readonly IGenreViewDal _dal;
        private readonly ILog _log;

        public GenreViewBusiness(IGenreViewDal dal, ILog log)
        {
            _log = log;
            _dal = dal;
        }

        public List<HeliumGenre> GetGenres()
        {
            var ret = new List<HeliumGenre>();
            var items = GenreCache.GenresCache.Select(a => a);
            // Genres whose name is the empty string are dropped, but a null name still passes this
            // test.
            items = items.Where(x => x.Value.Genre != string.Empty);
            // The active-genre restriction applies only while a global filter string is set;
            // otherwise every named genre is returned.
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                items = items.Where(x => GlobalGenreFilter.ActiveGenres.Contains(x.Value.Id));
            // Sorting by name gives callers alphabetical order whatever the cache order is.
            items = items.OrderBy(x => x.Value.Genre);
            foreach (var item in items)
            {
                ret.Add(item.Value);
            }
            return ret;
        }

        public List<HeliumStyle> GetStyles()
        {
            var ret = new List<HeliumStyle>();
            // Result order follows the cache's key enumeration, with no sorting.
            var keys = GenreStyleCache.GenreStylesCache.Keys;
            foreach (var key in keys)
            {
                ret.Add(GenreStyleCache.GenreStylesCache[key]);
            }
            return ret;
        }

        public void UpdateGlobalFilter()
        {
            // The current set is cleared before it is replaced, so code still holding the old
            // reference sees it empty.
            GlobalGenreFilter.ActiveGenres.Clear();
            GlobalGenreFilter.ActiveGenres = _dal.GetFilteredGenres(string.Empty);
        }

        public List<HeliumGenre> GetGenresForStyle(HeliumStyle style)
        {
            var ret = new List<HeliumGenre>();
            // A null style yields an empty list instead of throwing.
            if (style is null)
                return ret;
            var keys = GenreCache.GenresCache.Keys;
            foreach (var key in keys)
            {
                if (GenreCache.GenresCache[key].StyleId == style.Id)
                {
                    ret.Add(GenreCache.GenresCache[key]);
                }
            }
            return ret;
        }

        public void CreateStyle(string styleName)
        {
            var id = _dal.CreateStyle(styleName);
            var style = new HeliumStyle() { Id = id, Style = styleName };
            GenreStyleCache.GenreStylesCache.Add(id, style);
        }

        public void DeleteStyle(HeliumStyle style)
        {
            // The id is read before the store call and is then used to drop the cache entry and
            // set every cached genre in that style to StyleId 0.
            var id = style.Id;
            _dal.DeleteStyle(style);
            GenreStyleCache.GenreStylesCache.Remove(id);

            foreach (var x in GenreCache.GenresCache.Values.Where(x => x.StyleId == id))
            {
                x.StyleId = 0;
            }
        }

        public void RenameStyle(string newName, int id)
        {
            _dal.RenameStyle(newName, id);
            GenreStyleCache.GenreStylesCache[id].Style = newName;
        }

        public void MoveGenresToStyle(List<int> genres, int styleId)
        {
            _dal.MoveGenresToStyle(genres, styleId);
            // Every id goes to the store, but only ids present in the genre cache are updated
            // locally; ids not in the cache are skipped.
            foreach (var x in genres)
            {
                if (GenreCache.GenresCache.ContainsKey(x))
                {
                    GenreCache.GenresCache[x].StyleId = styleId;
                }
            }
        }
    
        /// <summary>
        /// These methods return the data-access tasks directly without awaiting them, so results
        /// and exceptions come straight from that layer.
        /// </summary>
        public Task<IEnumerable<int>> GetGenreIdsConnectedToDetailIdsAsync(IEnumerable<int> detailIds) =>
            _dal.GetGenreIdsConnectedToDetailIdsAsync(detailIds);

        public Task<int> GetNumberOfTracksWithGenreAsync(int genreId) => _dal.GetNumberOfTracksWithGenreAsync(genreId);

        /// <summary>
        /// Renames in the data store first, then the cached genre when it is cached.
        /// </summary>
        public void RenameGenre(string newName, int id)
        {
            _dal.RenameGenre(newName, id);
            if (GenreCache.GenresCache.ContainsKey(id))
                GenreCache.GenresCache[id].Genre = newName;
        }

        public Task<List<GenreConnectionArtist>> GetTopArtistsForGenreAsync(int genreId, int topN) => _dal.GetTopArtistsForGenreAsync(genreId, topN);

        public Task<List<GenreConnectionLabel>> GetTopLabelsForGenreAsync(int genreId, int topN) => _dal.GetTopLabelsForGenreAsync(genreId, topN);

        public Task<List<GenreConnectionYear>> GetTopYearsForGenreAsync(int genreId, int topN) => _dal.GetTopYearsForGenreAsync(genreId, topN);

        public Task<int> CountArtistsForGenreAsync(int genreId) => _dal.CountArtistsForGenreAsync(genreId);

        public Task<int> CountLabelsForGenreAsync(int genreId) => _dal.CountLabelsForGenreAsync(genreId);

        public Task<int> CountYearsForGenreAsync(int genreId) => _dal.CountYearsForGenreAsync(genreId);
    }
}
