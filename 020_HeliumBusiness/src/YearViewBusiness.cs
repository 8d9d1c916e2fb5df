namespace Helium.Business
{
    #region Using Directives

    using System.Collections.Generic;

    using Helium.Business.Interfaces;
    using System.Linq;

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

        /// <summary>
        /// Neither argument is checked for null here.
        /// </summary>
        public YearViewBusiness(IYearViewDal dal, ILog log)
        {
            this._log = log;
            this._dal = dal;
        }

        #region Properties

        /// <summary>
        /// Materializes the data layer's sequence into a new list on every read, so each access
        /// queries again and callers may modify the result without affecting the source.
        /// </summary>
        public List<HeliumYear> GetYears => this._dal.GetYears.ToList();

        #endregion
    }
}
