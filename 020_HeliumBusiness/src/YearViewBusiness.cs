/*
 * Exposes the library's years and per-year artist, genre and label counts and top-N lists, passing
 * each call to the injected year data layer. Only the year list is shaped here: the async form
 * loads it on a thread-pool thread and can narrow it to chosen years.
 */
namespace Helium.Business
{
    #region Using Directives

    using System.Collections.Generic;

    using Helium.Business.Interfaces;
    using System.Linq;
    using System.Threading.Tasks;

    using Helium.Abstractions.Interfaces;
    using Helium.App.Dal.Interfaces;
    using Helium.App.Interfaces;
    using Helium.App.Models.Types;

    #endregion

    public class YearViewBusiness : IYearViewBusiness
    {
        #region Fields

        private readonly IYearViewDal _dal;
        private readonly ILog _log;

        #endregion

        public YearViewBusiness(IYearViewDal dal, ILog log)
        {
            this._log = log;
            this._dal = dal;
        }

        #region Properties

        /// <summary>
        /// Each read enumerates the data layer again and returns a new list.
        /// </summary>
        public List<HeliumYear> GetYears => this._dal.GetYears.ToList();

        /// <summary>
        /// The years in the library, narrowed to filterYears when one is given.
        /// </summary>
        public async Task<List<HeliumYear>> GetYearsAsync(IEnumerable<int> filterYears = null)
        {
            var years = await Task.Run(() => this._dal.GetYears.ToList());
            // A null filter keeps every year; an empty filter returns an empty list.
            if (filterYears == null)
                return years;
            // The set drops duplicate filter values; e.g. filter {2001, 2001, 1999} over years
            // 1999, 2000, 2001 keeps 1999 and 2001, in library order.
            var filter = new HashSet<int>(filterYears);
            return years.Where(x => filter.Contains(x.Year)).ToList();
        }

        public Task<int> CountArtistsForYearAsync(int year) => this._dal.CountArtistsForYearAsync(year);

        public Task<int> CountGenresForYearAsync(int year) => this._dal.CountGenresForYearAsync(year);

        public Task<int> CountLabelsForYearAsync(int year) => this._dal.CountLabelsForYearAsync(year);

        public Task<List<YearConnectionArtist>> GetTopArtistsForYearAsync(int year, int topN) => this._dal.GetTopArtistsForYearAsync(year, topN);

        public Task<List<YearConnectionGenre>> GetTopGenresForYearAsync(int year, int topN) => this._dal.GetTopGenresForYearAsync(year, topN);

        public Task<List<YearConnectionLabel>> GetTopLabelsForYearAsync(int year, int topN) => this._dal.GetTopLabelsForYearAsync(year, topN);

        #endregion
    }
}
