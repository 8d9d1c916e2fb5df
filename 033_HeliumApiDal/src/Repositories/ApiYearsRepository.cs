/*
 * Builds the lists used to browse by date: album release years, the years, months and days on
 * which albums were added, and the years, months and days in the current user's play history, each
 * returned as strings. Every method fills one SQL template from the nested SqlConstants class,
 * reads the result through the base class's ExecuteReader inside a using block, and removes
 * duplicates in memory. Played queries are limited to heliumApiUser.Id. The month and day methods
 * turn a year, or a year and month, into from and to date strings for the query, and no method
 * depends on another being called first.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Dal.Core.Repositories.Base;
using Neon.Api.Pcl.Models.Interfaces;

namespace Helium.Api.Dal.Repositories
{
    public class ApiYearsRepository : RepositoryBase, IApiYearsRepository
    {
        #region Private Fields
        /// <summary>
        /// Its Id is inserted into every played query, so those results cover only this user's
        /// history.
        /// </summary>
        private readonly IHeliumApiUser heliumApiUser;

        private IConnection connection;
        /// <summary>
        /// Used only by GetYears to read the integer year column.
        /// </summary>
        private readonly IDatabaseHelpers databaseHelpers;
        #endregion


        #region Constructors
        public ApiYearsRepository(IConnection connection, IDatabaseHelpers databaseHelpers, IHeliumApiUser heliumApiUser, IExtendedLogging extendedLogging) : base(connection, extendedLogging)
        {
            this.connection = connection;
            this.databaseHelpers = databaseHelpers;
            this.heliumApiUser = heliumApiUser;

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Each row already holds a distinct positive release year, so the rows are converted in
        /// the order the query returns them: newest first.
        /// </summary>
        public IEnumerable<string> GetYears()
        {
            var years = new List<string>();

            using (var data = ExecuteReader(SqlConstants.SQL_YEARLETTER))
            {
                while (data.Read())
                {
                    years.Add(databaseHelpers.GetDbInt(data, 0).ToString());
                }
            }

            return years;
        }

        /// <summary>
        /// Unlike GetYears, this reduces full added dates to years and returns them oldest first.
        /// </summary>
        public IEnumerable<string> GetAddedYears()
        {
            var years = new List<int>();
            var listOfYears = new List<string>();

            // The template has no placeholders, so this returns it as it is.
            var sql = string.Format(SqlConstants.SQL_ADDED_YEARLETTER);

            using (var data = ExecuteReader(sql))
            {
                while (data.Read())
                {
                    // NULL dates are skipped, since Convert.ToDateTime throws on DBNull.
                    if (data[0] != null && !(data[0] is DBNull))
                    {
                        var dt = Convert.ToDateTime(data[0]);
                        var year = dt.Year;
                        // IndexOf is a linear scan; for example, 2020-03-01 and 2020-07-15 both
                        // yield 2020, which is kept once.
                        if (years.IndexOf(year) == -1)
                        {
                            years.Add(year);
                        }
                    }
                }
            }

            // Load a list
            years.Sort();
            // The years are sorted as integers before conversion, so 999 comes before 2020.
            foreach (var theYear in years)
            {
                listOfYears.Add(theYear.ToString());
            }
            return listOfYears;
        }

        /// <summary>
        /// Returns the months, from 1 to 12, in which albums were added during the given year.
        /// </summary>
        public IEnumerable<string> GetAddedMonths(int year)
        {
            var months = new List<int>();
            var listOfMonths = new List<string>();

            // The range covers the whole calendar year, for example 2021-01-01 to 2022-01-01.
            var fromDate = year + "-01-01";
            var toDate = (year + 1) + "-01-01";
            // Both bounds go inside quoted literals in the BETWEEN clause.
            var sql = string.Format(SqlConstants.SQL_ADDED_MONTHLETTER, fromDate, toDate);

            using (var data = ExecuteReader(sql))
            {
                while (data.Read())
                {
                    // BETWEEN leaves out NULL dates, so no DBNull check is made before the cast.
                    var date = (DateTime)data[0];
                    var month = date.Month;
                    if (months.IndexOf(month) == -1)
                    {
                        // Only the month is kept, because every row falls within the requested
                        // year.
                        months.Add(month);
                    }
                }
            }

            // Load a list
            months.Sort();
            // The sort is numeric, so [11, 3] becomes "3", "11".
            foreach (var theMonth in months)
            {
                listOfMonths.Add(theMonth.ToString());
            }
            return listOfMonths;
        }

        /// <summary>
        /// Returns each day of the given month on which an album was added, as yyyy-MM-dd strings.
        /// </summary>
        public IEnumerable<string> GetAddedDates(int year, int month)
        {
            var dates = new List<DateTime>();
            var listOfDates = new List<string>();

            // The upper bound is the first day of the next month, for example month 5 of 2021
            // gives 2021-05-01 to 2021-06-01. December instead ends on 01-01 of the next year.
            var month2 = month + 1;

            var day = 1;
            var year2 = year;
            // For example, month 12 of 2021 gives month2 13, which becomes month 1 of year 2022.
            if (month2 > 12)
            {
                month2 = 1;
                year2 = year + 1;
            }

            // D4 and D2 pad with zeros: year 2021, month 5 gives "2021-05-01".
            var fromDate = string.Format("{0:D4}-{1:D2}-{2:D2}", year, month, 1);
            var toDate = string.Format("{0:D4}-{1:D2}-{2:D2}", year2, month2, day);

            // The same template as GetAddedMonths is reused with a one-month range.
            var sql = string.Format(SqlConstants.SQL_ADDED_MONTHLETTER, fromDate, toDate);

            using (var data = ExecuteReader(sql))
            {
                while (data.Read())
                {
                    DateTime date = (DateTime)data[0];
                    
                    // The time is dropped, so 2021-05-03 08:00 and 2021-05-03 17:30 give one
                    // entry.
                    var justDate = new DateTime(date.Year, date.Month, date.Day);
                    if (dates.IndexOf(justDate) == -1)
                    {
                        dates.Add(justDate);
                        // No sort is needed, because ORDER BY addeddate already returns the first
                        // row of each day in ascending order.
                        listOfDates.Add(string.Format("{0:D4}-{1:D2}-{2:D2}", date.Year, date.Month, date.Day));
                    }
                }
            }

            return listOfDates;
        }

        /// <summary>
        /// Works like GetAddedYears, but over the current user's play history.
        /// </summary>
        public IEnumerable<string> GetPlayedYears()
        {
            var years = new List<int>();
            var listOfYears = new List<string>();

            // The user's Id fills the User_ID={0} placeholder.
            var sql = string.Format(SqlConstants.SQL_PLAYED_YEARLETTER, heliumApiUser.Id);

            using (var data = ExecuteReader(sql))
            {
                while (data.Read())
                {
                    if (data[0] != null && !(data[0] is DBNull))
                    {
                        var dt = Convert.ToDateTime(data[0]);
                        var year = dt.Year;
                        if (years.IndexOf(year) == -1)
                        {
                            years.Add(year);
                        }
                    }
                }
            }

            // Load a list
            years.Sort();
            foreach (var theYear in years)
            {
                listOfYears.Add(theYear.ToString());
            }
            return listOfYears;
        }

        /// <summary>
        /// Works like GetAddedMonths, but reads play dates for the current user.
        /// </summary>
        public IEnumerable<string> GetPlayedMonths(int year)
        {
            var months = new List<int>();
            var listOfMonths = new List<string>();

            var fromDate = year + "-01-01";
            var toDate = (year + 1) + "-01-01";
            // The three placeholders are the from date, the to date and the user's Id.
            var sql = string.Format(SqlConstants.SQL_PLAYED_MONTHLETTER, fromDate, toDate, heliumApiUser.Id);

            using (var data = ExecuteReader(sql))
            {
                while (data.Read())
                {
                    var date = (DateTime)data[0];
                    var month = date.Month;
                    if (months.IndexOf(month) == -1)
                    {
                        months.Add(month);
                    }
                }
            }

            // Load a list
            months.Sort();
            foreach (var theMonth in months)
            {
                listOfMonths.Add(theMonth.ToString());
            }
            return listOfMonths;
        }

        /// <summary>
        /// Returns each day of the month on which the current user played something, in ascending
        /// order and without repeats.
        /// </summary>
        public IEnumerable<string> GetPlayedDates(int year, int month)
        {
            var dates = new List<DateTime>();
            var listOfDates = new List<string>();

            // The range is built the same way as for added dates, with December ending on 01-01 of the next year.
            var month2 = month + 1;

            var day = 1;
            var year2 = year;
            if (month2 > 12)
            {
                month2 = 1;
                year2 = year + 1;
            }

            var fromDate = string.Format("{0:D4}-{1:D2}-{2:D2}", year, month, 1);
            var toDate = string.Format("{0:D4}-{1:D2}-{2:D2}", year2, month2, day);

            var sql = string.Format(SqlConstants.SQL_PLAYED_MONTHLETTER, fromDate, toDate, heliumApiUser.Id);

            using (var data = ExecuteReader(sql))
            {
                while (data.Read())
                {
                    var date = (DateTime)data[0];

                    // Several plays on one day collapse into a single yyyy-MM-dd entry.
                    var justDate = new DateTime(date.Year, date.Month, date.Day);
                    if (dates.IndexOf(justDate) == -1)
                    {
                        dates.Add(justDate);
                        listOfDates.Add(string.Format("{0:D4}-{1:D2}-{2:D2}", date.Year, date.Month, date.Day));
                    }
                }
            }

            return listOfDates;
        }

        #endregion

        #region SQL Constants

        /// <summary>
        /// These are templates with positional placeholders that the repository methods fill
        /// through string.Format.
        /// </summary>
        internal class SqlConstants
        {
            /// <summary>
            /// This is the only query that sorts in descending order, and the only one read as an
            /// integer.
            /// </summary>
            public const string SQL_YEARLETTER = "SELECT DISTINCT ReleaseYear FROM tblAlbums WHERE ReleaseYear > 0 ORDER BY ReleaseYear DESC";
            public const string SQL_ADDED_YEARLETTER = "SELECT DISTINCT addeddate FROM tblAlbums";
            /// <summary>
            /// It is shared by GetAddedMonths and GetAddedDates, which differ only in the range
            /// they pass.
            /// </summary>
            public const string SQL_ADDED_MONTHLETTER = "SELECT DISTINCT addeddate FROM tblAlbums WHERE addeddate BETWEEN '{0}' AND '{1}' ORDER BY addeddate";
            public const string SQL_PLAYED_YEARLETTER = "SELECT DISTINCT PlayedDate FROM tblHistory WHERE User_ID={0}";
            /// <summary>
            /// It takes the from date, the to date and the user Id, and is shared by
            /// GetPlayedMonths and GetPlayedDates.
            /// </summary>
            public const string SQL_PLAYED_MONTHLETTER = "SELECT DISTINCT PlayedDate FROM tblHistory WHERE (PlayedDate BETWEEN '{0}' AND '{1}') AND (User_ID={2}) ORDER BY PlayedDate";
        }

        #endregion
    }
}
