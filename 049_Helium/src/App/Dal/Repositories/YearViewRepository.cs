/*
 * Reads the distinct positive album release years, in ascending order, for the year view, narrowed
 * by the application's global filter when one is set. Without a filter, the fixed query in
 * SqlConstants runs. With one, FromGenerator supplies the FROM clause and the filter text joins
 * the WHERE clause. Each year is read from the first column into a HeliumYear.
 */
namespace Helium.App.Dal.Repositories
{
    using System.Collections.Generic;
    using Helium.Dal;
    using Helium.Dal.Core.Repositories.Base;

    using Helium.Utils;
    using Helium.App.Models.Types;
    using Helium.App.Dal.Interfaces;
    using Helium.Abstractions.Interfaces;
    using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
    using FromGenerator;
    using System.Text;
    using Helium.Models;
    using Helium.App.Models;
    using System.Data.Common;

    /// <summary>
    /// The year view dal.
    /// </summary>
    public partial class YearViewRepository : RepositoryBase, IYearViewDal
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="YearViewRepository"/> class.
        /// </summary>
        public YearViewRepository(IConnection connection, ILog log, IExtendedLogging extendedLogging) : base(connection,log, extendedLogging)
        {
            log.SetClassName("YearViewRepository");
        }
        #endregion

        #region Properties

        /// <summary>
        /// The get years.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public IEnumerable<HeliumYear> GetYears
        {
            get
            {
                // The query runs again on every read of this property; nothing is cached.
                var sqlString = SqlConstants.SQL_GET_YEARS;

                if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                {
                    sqlString = sqlString + " " + HeliumGlobal.Instance.GlobalFilter;

                    var genFrom = new global::FromGenerator.FromGenerator(this.Log, false);
                    // The generator receives the base query with the filter appended, and its
                    // output takes the place of the plain FROM tblAlbums.
                    var fromString = genFrom.GenerateFrom(sqlString, "");

                    var sb = new StringBuilder();
                    sb.AppendLine("SELECT DISTINCT tblAlbums.ReleaseYear ");

                    sb.AppendLine("FROM ");
                    sb.AppendLine(fromString);

                    // The filter text follows AND directly, so it must read as a condition on its
                    // own. On MySQL its backslashes are doubled first.
                    sb.AppendLine("WHERE (tblAlbums.ReleaseYear > 0) AND ");
                    sb.AppendLine(DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter));

                    sb.AppendLine("ORDER BY tblAlbums.ReleaseYear");
                    sqlString = sb.ToString();
                }

                var heliumYearList = new List<HeliumYear>();

                using (var reader = ExecuteReader(sqlString))
                {
                    while(reader.Read())
                    {
                        // GetDbInt accepts byte, int, long, short and decimal columns, so the year
                        // reads the same way across providers.
                        heliumYearList.Add(new HeliumYear() { Year = DbHelpers.GetDbInt(reader, 0) });
                    }
                }

                return heliumYearList;
            }
        }
#endregion
        internal class SqlConstants
        {
            public const string SQL_GET_YEARS = "SELECT DISTINCT tblAlbums.ReleaseYear FROM tblAlbums WHERE tblAlbums.ReleaseYear > 0 ORDER BY tblAlbums.ReleaseYear";
        }
    }
}
