/*
 * Computes music-library and listening statistics by building SQL for either MySQL or SQL Server
 * and turning the rows into chart items, top lists, trend points and summary objects. Most ranking
 * queries share one pattern. A template query with HeliumGlobal.Instance.GlobalFilter appended is
 * passed to FromGenerator.GenerateFrom to get the FROM clause. A StringBuilder then assembles
 * SELECT, WHERE (with the filter as an extra AND group), GROUP BY and ORDER BY, placing the row
 * cap as TOP after SELECT on SQL Server or as LIMIT after ORDER BY on MySQL. HeliumGlobal.Instance
 * holds the shared state: ActiveUserId scopes play-history queries, GlobalFilter narrows library
 * queries, and two methods write ActiveSql so their error logs can show the query. Callers supply
 * the RepositoryBase that runs the SQL, several methods fall back to this instance when it is
 * null, and error handling differs per method between swallowing, logging and letting exceptions
 * reach the caller.
 */
#region

using Helium.App.Models;
using Helium.App.Models.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using Helium.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Interfaces;
using Helium.Models;
using global::FromGenerator;
using Helium.App.Models.Types;

#endregion

namespace Helium.Dal.Repositories
{
    #region using

    using FromGenerator = global::FromGenerator.FromGenerator;

    #endregion

    /// <summary>
    /// Most public query methods run their SQL through the RepositoryBase passed in, but choose the
    /// dialect from this instance's own Connection.DatabaseType, so the passed repository has to
    /// use the same database type for the built SQL to match it.
    /// </summary>
    public class StatisticsRepository :
        RepositoryBase, IStatisticsDal
    {
        //Constructor
        public StatisticsRepository(IConnection connection, ILog log, IExtendedLogging extendedLogging) : base(connection, log, extendedLogging)
        {
            log.SetClassName("StatisticsRepository");
        }

        /// <summary>
        /// Short row cap for the eight-row charts. SQL Server takes TOP right after SELECT, while
        /// MySQL takes LIMIT at the very end after ORDER BY, which is why each cap exists in two
        /// spellings.
        /// </summary>
        private string topSqlServer = "TOP 8";
        private string topMySql = "LIMIT 8";
        /// <summary>
        /// Larger cap of 100 rows used by the *StatisticsItems list methods, with the same
        /// placement rule as the short caps.
        /// </summary>
        private string topSqlServerLarge = "TOP 100";
        private string topMySqlLarge = "LIMIT 100";
        #region IStatisticsDal Members

        /// <summary>
        /// Counts the active user's history rows per genre name, skipping empty names, and returns
        /// up to eight TextItem rows (Name = genre, Value = count) in descending count order.
        /// Exceptions from FROM generation or execution are not caught here.
        /// </summary>
        public List<TextItem> GetMostPlayedGenres(RepositoryBase rep)
        {
            var dts = new List<TextItem>();

            // Only used as input for FromGenerator; its {0}, {1} and {2} placeholders are never
            // formatted, and the SQL that actually runs is the one assembled in stb below.
            var sql = @"SELECT {0} Count(tblGenres.Genre_ID) as cnt, tblGenres.GenreName FROM tblGenres INNER JOIN tblGenre_x_Detail ON tblGenres.Genre_ID = tblGenre_x_Detail.Genre_ID INNER JOIN tblDetail ON tblGenre_x_Detail.Detail_ID = tblDetail.Detail_ID INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID where (tblGenres.GenreName <> '') and (tblHistory.User_id = {1}) group by tblGenres.GenreName order by cnt desc {2}";
            // Appending GlobalFilter lets GenerateFrom see the filter text together with the
            // query's own tables when it produces the FROM clause.
            sql += HeliumGlobal.Instance.GlobalFilter;
            // A new FromGenerator is created on every call, sharing the repository's Log.
            var fromGenerator = new FromGenerator(Log, false);
            // The returned text carries the whole table list for the final query, because the
            // SELECT built below adds no joins of its own.
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            // MySQL has no TOP, so on that branch the cap is deferred to the LIMIT appended after
            // ORDER BY; on SQL Server TOP 8 goes straight after SELECT.
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT Count(tblGenres.Genre_ID) as cnt, tblGenres.GenreName ");
            else
                stb.AppendFormat("SELECT {0} Count(tblGenres.Genre_ID) as cnt, tblGenres.GenreName ", topSqlServer);
            // AppendLine("") only ends the current line, so each clause of the final query starts
            // on its own line.
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            // ActiveUserId is formatted straight into the text, restricting the counts to the
            // current user's plays.
            stb.AppendFormat("WHERE (tblGenres.GenreName <> '') AND (tblHistory.User_id = {0}) ", HeliumGlobal.Instance.ActiveUserId);
            // The filter first goes through DbHelpers.FixBackslashForMySql with false, then is
            // wrapped in parentheses and joined with AND, so an OR inside it cannot widen the user
            // and empty-name conditions.
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tblGenres.GenreName ");
            // On MySQL the LIMIT has to follow ORDER BY, so the cap is attached here; the SQL
            // Server branch already capped the rows with TOP.
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt DESC " + topMySql);
            else
                stb.AppendLine("ORDER BY cnt DESC ");
            sql = stb.ToString();


            // Column 0 is cnt and column 1 the genre name. Rows come back sorted by count, so list
            // position equals rank, with the most played genre at index 0.
            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    var dt = new TextItem {Name = DbHelpers.GetDbString(reader, 1), Value = DbHelpers.GetDbInt(reader, 0)};
                    dts.Add(dt);
                }
            }
            // An empty list means no matching history rows; exceptions from the reader are not
            // caught and reach the caller.
            return dts;
        }

        /// <summary>
        /// Built the same way as GetMostPlayedGenres, but counts per artist name for the active
        /// user. The executed WHERE excludes the name 'Various Artists' and does not exclude empty
        /// names. Returns up to eight TextItem rows, count descending.
        /// </summary>
        public List<TextItem> GetMostPlayedArtists(RepositoryBase rep)
        {
            var dts = new List<TextItem>();

            // Template for GenerateFrom only; its WHERE differs from the one built below, which is
            // the text that runs.
            var sql = @"SELECT {0} Count(tblArtists.Artist_ID) as cnt, tblArtists.ArtistName FROM tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID INNER JOIN tblDetail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID where tblHistory.User_id = {1} group by tblArtists.ArtistName order by cnt desc {2}";
            sql += HeliumGlobal.Instance.GlobalFilter;

            var fromGenerator = new FromGenerator(Log, false);
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT Count(tblArtists.Artist_ID) as cnt, tblArtists.ArtistName ");
            else
                stb.AppendFormat("SELECT {0} Count(tblArtists.Artist_ID) as cnt, tblArtists.ArtistName ", topSqlServer);
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            // The 'Various Artists' exclusion appears only in the executed WHERE, not in the
            // template handed to GenerateFrom.
            stb.AppendFormat("WHERE (tblHistory.User_id = {0}) AND (tblArtists.ArtistName <> 'Various Artists') ", HeliumGlobal.Instance.ActiveUserId);
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tblArtists.ArtistName ");
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt DESC " + topMySql);
            else
                stb.AppendLine("ORDER BY cnt DESC ");
            sql = stb.ToString();

            // Column 1 is the artist name and column 0 its play count. Artists sharing a name are
            // counted together because grouping is by name alone.
            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    var dt = new TextItem { Name = DbHelpers.GetDbString(reader, 1), Value = DbHelpers.GetDbInt(reader, 0) };
                    dts.Add(dt);
                }
            }
            return dts;
        }

        /// <summary>
        /// Counts the active user's plays per release year from tblDetail.relyear, skipping years
        /// of 0 or less, and returns up to eight TextItem rows whose Name is the year as text.
        /// </summary>
        public List<TextItem> GetMostPlayedYears(RepositoryBase rep)
        {
            var dts = new List<TextItem>();

            var sql = @"SELECT {0} count(tblDetail.detail_id) cnt, tblDetail.relyear FROM tblDetail INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID WHERE (tblDetail.relyear > 0) and (tblHistory.User_id = {1}) GROUP BY tblDetail.relyear ORDER BY cnt DESC {2}";
            sql += HeliumGlobal.Instance.GlobalFilter;
            var fromGenerator = new FromGenerator(Log, false);
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT count(tblDetail.detail_id) cnt, tblDetail.relyear ");
            else
                stb.AppendFormat("SELECT {0} count(tblDetail.detail_id) cnt, tblDetail.relyear ", topSqlServer);
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            // relyear > 0 drops tracks with no usable year, so they do not form a group of their
            // own.
            stb.AppendFormat("WHERE (tblDetail.relyear > 0) AND (tblHistory.User_id = {0}) ", HeliumGlobal.Instance.ActiveUserId);
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tblDetail.relyear ");
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt DESC " + topMySql);
            else
                stb.AppendLine("ORDER BY cnt DESC ");
            sql = stb.ToString();

            // The year is read as an int and converted to text; for example, a relyear of 1994
            // with 25 plays gives Name "1994" and Value 25.
            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    var dt = new TextItem { Name = DbHelpers.GetDbInt(reader, 1).ToString(), Value = DbHelpers.GetDbInt(reader, 0) };
                    dts.Add(dt);
                }
            }
            return dts;
        }

        /// <summary>
        /// Library-wide genre chart, not limited to a user: counts tblDetail rows linked to each
        /// non-empty genre name and returns up to eight TextItem rows. Any exception is swallowed,
        /// so the caller gets the rows read before the failure, or an empty list if it failed
        /// earlier.
        /// </summary>
        public List<TextItem> GetTopGenres(RepositoryBase rep)
        {
            var dts = new List<TextItem>();
            try
            {
                var sql = @"SELECT {0} COUNT(tblDetail.Detail_ID) as cnt, tblGenres.GenreName FROM tblDetail INNER JOIN tblGenre_x_Detail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID INNER JOIN tblGenres ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID WHERE tblGenres.GenreName <> '' GROUP BY tblGenres.GenreName ORDER BY cnt DESC {1}";
                sql += HeliumGlobal.Instance.GlobalFilter;
                var fromGenerator = new FromGenerator(Log, false);
                var newFrom = fromGenerator.GenerateFrom(sql, "");
                var stb = new StringBuilder();
                if (Connection.DatabaseType == DatabaseTypes.MySQL)
                    stb.Append("SELECT COUNT(tblDetail.Detail_ID) as cnt, tblGenres.GenreName ");
                else
                    stb.AppendFormat("SELECT {0} COUNT(tblDetail.Detail_ID) as cnt, tblGenres.GenreName ", topSqlServer);
                stb.AppendLine("");
                stb.AppendLine("FROM " + newFrom);
                // No user condition here, so the WHERE starts with the genre-name test and the
                // filter, if any, follows with AND.
                stb.Append("WHERE tblGenres.GenreName <> '' ");
                if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                    stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
                stb.AppendLine("");
                stb.AppendLine("GROUP BY tblGenres.GenreName ");
                if (Connection.DatabaseType == DatabaseTypes.MySQL)
                    stb.AppendLine("ORDER BY cnt DESC " + topMySql);
                else
                    stb.AppendLine("ORDER BY cnt DESC ");
                sql = stb.ToString();

                using (var reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        // Name comes from column 1 (the genre) and Value from column 0 (the
                        // count), as in the play-based version.
                        var dt = new TextItem();  dt.Name = DbHelpers.GetDbString(reader, 1); dt.Value = DbHelpers.GetDbInt(reader, 0); dts.Add(dt);
                    }
                }
            }
            catch
            {
            }
            return dts;
        }

        /// <summary>
        /// Library-wide artist chart: counts link rows in tblArtist_x_Detail per artist name,
        /// excluding empty names and 'Various Artists', up to eight rows. Exceptions are swallowed
        /// and the rows read so far are returned.
        /// </summary>
        public List<TextItem> GetTopArtists(RepositoryBase rep)
        {
            var dts = new List<TextItem>();
            try
            {
                var sql = @"SELECT {0} Count(tblArtist_x_Detail.Detail_ID) as cnt, tblArtists.ArtistName FROM tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID WHERE tblArtists.ArtistName <> '' GROUP BY tblArtists.ArtistName ORDER BY cnt desc {1}";
                sql += HeliumGlobal.Instance.GlobalFilter;
                var fromGenerator = new FromGenerator(Log, false);
                var newFrom = fromGenerator.GenerateFrom(sql, "");
                var stb = new StringBuilder();
                if (Connection.DatabaseType == DatabaseTypes.MySQL)
                    stb.Append("SELECT Count(tblArtist_x_Detail.Detail_ID) as cnt, tblArtists.ArtistName ");
                else
                    stb.AppendFormat("SELECT {0} Count(tblArtist_x_Detail.Detail_ID) as cnt, tblArtists.ArtistName ", topSqlServer);
                stb.AppendLine("");
                stb.AppendLine("FROM " + newFrom);
                // Both exclusions are applied in the executed WHERE; the global filter is then
                // appended as another AND group.
                stb.Append("WHERE (tblArtists.ArtistName <> '') AND (tblArtists.ArtistName <> 'Various Artists') ");
                if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                    stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
                stb.AppendLine("");
                stb.AppendLine("GROUP BY tblArtists.ArtistName ");
                if (Connection.DatabaseType == DatabaseTypes.MySQL)
                    stb.AppendLine("ORDER BY cnt DESC " + topMySql);
                else
                    stb.AppendLine("ORDER BY cnt DESC ");
                sql = stb.ToString();


                using (var reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        var dt = new TextItem( ); dt.Name = DbHelpers.GetDbString(reader, 1); dt.Value = DbHelpers.GetDbInt(reader, 0);
                        dts.Add(dt);
                    }
                }
            }
            catch
            {
            }
            return dts;
        }

        /// <summary>
        /// Library-wide release-year chart: counts tracks per relyear above 0, up to eight rows,
        /// with Name holding the year as text. On failure the error is logged and a fresh empty
        /// list is returned, so rows already read are discarded.
        /// </summary>
        public List<TextItem> GetTopYears(RepositoryBase rep)
        {
            try
            {
                var dts = new List<TextItem>();
                
                // Only fed to GenerateFrom; the SQL that runs is the one built below.
                var sql = @"SELECT {0} Count(tblArtist_x_Detail.Detail_ID) as cnt, tblArtists.ArtistName FROM tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID WHERE tblArtists.ArtistName <> '' GROUP BY tblArtists.ArtistName ORDER BY cnt desc {1}";
                sql += HeliumGlobal.Instance.GlobalFilter;
                // ActiveSql is set here and again once the final text exists. The catch block
                // therefore logs the template if FROM generation failed, and the final SQL if the
                // failure came later.
                HeliumGlobal.Instance.ActiveSql = sql;
                var fromGenerator = new FromGenerator(Log, false);
                var newFrom = fromGenerator.GenerateFrom(sql, "");
                var stb = new StringBuilder();
                if (Connection.DatabaseType == DatabaseTypes.MySQL)
                    stb.Append("SELECT Count(tblDetail.Detail_ID) as cnt, tblDetail.relyear ");
                else
                    stb.AppendFormat("SELECT {0} Count(tblDetail.Detail_ID) as cnt, tblDetail.relyear ", topSqlServer);
                stb.AppendLine("");
                stb.AppendLine("FROM " + newFrom);
                stb.Append("WHERE tblDetail.relyear > 0 ");
                if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                    stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
                stb.AppendLine("");
                stb.AppendLine("GROUP BY tblDetail.relyear ");
                if (Connection.DatabaseType == DatabaseTypes.MySQL)
                    stb.AppendLine("ORDER BY cnt DESC " + topMySql);
                else
                    stb.AppendLine("ORDER BY cnt DESC ");
                sql = stb.ToString();
                HeliumGlobal.Instance.ActiveSql = sql;

                using (var reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        // Column 1 (the year) becomes the Name text and column 0 the count.
                        var dt = new TextItem(); dt.Name = DbHelpers.GetDbInt(reader, 1).ToString(); dt.Value = DbHelpers.GetDbInt(reader, 0); dts.Add(dt);
                    }
                }
                return dts;
            }
            catch (Exception ex)
            {
                // The log line carries the exception message, the last SQL stored in the shared
                // ActiveSql and the stack trace. dts is scoped to the try block, so a new empty
                // list is returned instead.
                Log.Error(string.Format("GetTopYears: {0}, sql:{1}, st:{2}", ex.Message, HeliumGlobal.Instance.ActiveSql, ex.StackTrace), null, true);
                return new List<TextItem>();
            }
        }

        /// <summary>
        /// Formats a date as a four-digit year, two-digit month and two-digit day separated by
        /// hyphens, zero-padded, and drops the time of day. The numeric format strings do not
        /// depend on the current culture.
        /// </summary>
        private string formatDate(DateTime dt)
        {
            return string.Format("{0:0000}-{1:00}-{2:00}", dt.Year, dt.Month, dt.Day);
        }


        /// <summary>
        /// Builds a 31-day play chart for the active user that ends tomorrow. The days are seeded
        /// with zero first and then filled from grouped history rows, so days without plays still
        /// appear with Value 0. Each item carries a running Tag from 1, the day as TimePoint and
        /// its culture-dependent short date as Name.
        /// </summary>
        public List<TextItem> GetPlayedThisMonth(RepositoryBase rep)
        {
            var dates = new Dictionary<DateTime, int>();
            var d =  DateTime.Now;
            
            // The start is 29 days back; with the 31 seeded days below, the range reaches one day
            // past today. For example, if today is day N, the keys run from N-29 to N+1.
            d = d.AddDays(-29);
            // The upper bound of the query is two days ahead, formatted as a date only.
            var end =DateTime.Now.AddDays(2);
            var ts = new List<TextItem>();
            var x = d;
            // Days are stepped with AddDays, so month and year boundaries are crossed correctly;
            // the seeded keys are midnight values built from year, month and day.
            for (var dd = 1; dd <= 31; dd++)
            {
                var dt = new DateTime(x.Year, x.Month, x.Day);
                dates[dt] = 0;
                x = x.AddDays(1);
            }
            // Both bounds are date-only strings from formatDate, so the time part of DateTime.Now
            // does not enter the query.
            var start = formatDate(d);
            var edate = formatDate(end);
            // BETWEEN includes both bounds, and rows are limited to the active user.
            var sql = string.Format("SELECT Count(detail_id), playeddate FROM tblHistory where playeddate between '{0}' and '{1}' AND user_id={2} group by playeddate ", start, edate,HeliumGlobal.Instance.ActiveUserId);
            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    try
                    {
                        var cnt = DbHelpers.GetDbInt(reader, 0);
                        var playedDate = DbHelpers.GetDbDateTime(reader, 1);
                        // The time part is stripped so the value matches a seeded midnight key. A
                        // day outside the seeded range makes the dictionary read throw, and the
                        // empty catch skips that row.
                        var datesDt = new DateTime(playedDate.Year, playedDate.Month, playedDate.Day);
                        dates[datesDt] = dates[datesDt] + 1;
                    }
                    catch
                    {
                    }
                }
            }

            // Tag numbers the days from 1 in the order the dictionary yields its keys.
            var tag = 1;
            foreach (var key in dates.Keys)
            {
                var t = new TextItem
                        {
                            Name = key.ToShortDateString(),
                            Tag = tag,
                            Value = dates[key],
                            TimePoint = key
                        };
                ts.Add(t);
                tag++;
            }
            return ts;
        }

        /// <summary>
        /// Returns 24 TextItems named "0" to "23", one per hour of the day, with Value set from the
        /// grouped history count for that hour; hours without plays keep the default Value. No user
        /// condition is applied, so the whole history table is counted.
        /// </summary>
        public List<TextItem> GetPlayedHours(RepositoryBase rep)
        {
            var result = new List<TextItem>();
            for (var i = 0; i < 24; i++)
            {
                result.Add(new TextItem {Name = i.ToString()});
            }
            // SQL Server form. The MySQL form below uses HOUR() with the same column order: hour
            // first, count second.
            var sql = @"select DATEPART(hour, PlayedDate) as ph, count(history_id) from tblHistory group by DATEPART(hour, PlayedDate) order by ph asc ";
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                sql =
                    @"SELECT HOUR(PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory WHERE 1 GROUP BY playinghour ORDER BY playinghour ASC";
            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    try
                    {
                        // The hour is used directly as the list index; for example, hour 14 with
                        // 37 plays sets result[14].Value to 37. An index outside 0..23 throws and
                        // the catch skips that row.
                        var hour = DbHelpers.GetDbInt(reader, 0);
                        result[hour].Value = DbHelpers.GetDbInt(reader, 1);
                    }
                    catch
                    {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns seven day-of-week items whose label order follows the current culture's first
        /// day of week. Each Value is set from the active user's grouped play count, looked up by
        /// the number the database returns for the weekday.
        /// </summary>
        public List<TextItem> GetPlayedDays(RepositoryBase rep)
        {
            var result = new List<TextItem>();
            var fday = Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            // Sunday-first cultures use the DayOfWeek enum order, which runs from Sunday (0) to
            // Saturday (6); any other first day falls to the Monday-to-Sunday list below.
            if (fday == DayOfWeek.Sunday)
            {
            for (var i = 0; i < 7; i++)
            {
                    result.Add(new TextItem {Name = ((DayOfWeek) i).ToString()});
            }
            }
            else
            {
                // Labels are DayOfWeek.ToString() names, which are the enum identifiers and are
                // not localized.
                var days = new List<DayOfWeek>
                       {
                           DayOfWeek.Monday,
                           DayOfWeek.Tuesday,
                           DayOfWeek.Wednesday,
                           DayOfWeek.Thursday,
                           DayOfWeek.Friday,
                           DayOfWeek.Saturday,
                           DayOfWeek.Sunday
                       };
                foreach(var d in days) result.Add(new TextItem { Name = d.ToString()});
            }

            // Both dialect forms carry a {0} placeholder for the user id, filled after the dialect
            // is chosen. MySQL WEEKDAY numbers Monday as 0 through Sunday as 6, which lines up
            // with the Monday-first label list.
            var sql = @"select DATEPART(weekday, PlayedDate) as ph, count(history_id) from tblHistory where tblhistory.user_id={0} group by DATEPART(weekday, PlayedDate) order by ph asc ";
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                sql =
                    @"SELECT WEEKDAY(PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory WHERE tblhistory.user_id={0} GROUP BY playinghour ORDER BY playinghour ASC";
            sql = string.Format(sql, HeliumGlobal.Instance.ActiveUserId);
            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    try
                    {
                        var day = DbHelpers.GetDbInt(reader, 0);
                        // The database weekday number is used straight as the index; a number
                        // outside 0..6 throws and the catch skips that row.
                        result[day].Value = DbHelpers.GetDbInt(reader, 1);
                    }
                    catch
                    {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns 53 week items named "1" to "53", filled from history counts grouped by week of
        /// year across all users. Weeks of different years that share a number fall into the same
        /// bucket, because only the week number is grouped.
        /// </summary>
        public List<TextItem> GetPlayedWeeks(RepositoryBase rep)
        {
            var result = new List<TextItem>();
            // i runs from 1 to 53, so index 0 holds week 1.
            for (var i = 1; i < 54; i++)
            {
                result.Add(new TextItem {Name = i.ToString()});
            }
            var sql = @"select DATEPART(week, PlayedDate) as ph, count(history_id) from tblHistory group by DATEPART(week, PlayedDate) order by ph asc ";
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                sql =
                    @"SELECT WEEKOFYEAR(PlayedDate) AS playinghour, COUNT(History_ID)AS playcount FROM tblhistory WHERE 1 GROUP BY playinghour ORDER BY playinghour ASC";
            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    try
                    {
                        var week = DbHelpers.GetDbInt(reader, 0);
                        // Week numbers are shifted down by one for the index: week 1 goes to
                        // result[0] and week 53 to result[52]. A week of 0 or above 53 throws and
                        // the row is skipped.
                        result[week-1].Value = DbHelpers.GetDbInt(reader, 1);
                    }
                    catch
                    {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the active user's track ratings above 0, normalized to a coarser scale through
        /// RatingHelper. Returns one TextItem per normalized value, with a star label and the
        /// summed count.
        /// </summary>
        public List<TextItem> GetTrackRatings(RepositoryBase rep)
        {

            var result = new List<TextItem>();
            var rat = new Dictionary<int,int>();

            var sql = string.Format(@"SELECT Rating, COUNT(Rating_ID) AS count FROM tblrating WHERE user_id={0} AND rating > 0 GROUP BY Rating ORDER BY Rating ASC", HeliumGlobal.Instance.ActiveUserId);
            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    try
                    {
                        var n = 0;
                        var r = DbHelpers.GetDbInt(reader, 0);
                        // Ratings that RatingHelper treats as exact are downsized directly; others
                        // are first snapped with GetClosestRating, so several stored values can
                        // end up under the same key.
                        if (RatingHelper.IsExactRating((byte) r))
                        {
                            n = RatingHelper.DownsizeRating(r);
                        }
                        else
                        {
                            r = RatingHelper.GetClosestRating((byte) r);
                            n = RatingHelper.DownsizeRating(r);
                        }
                        var cnt = DbHelpers.GetDbInt(reader, 1);
                        // Counts from different raw ratings that map to the same key are added
                        // together; for example, two raw values that both map to 6, with 4 and 3
                        // rows, give rat[6] = 7.
                        if (rat.ContainsKey(n)) rat[n] += cnt;
                        else rat[n] = cnt;
                    }
                    catch
                    {
                    }
                }
            }

            // Keys are read as half-star steps: key 2 becomes "1 star", and other keys are divided
            // by 2 and shown with one decimal, so key 7 gives "3.5 stars" and key 10 gives "5.0
            // stars". The decimal separator follows the current culture.
            foreach (var key in rat.Keys)
            {
                var s = string.Empty;
                if (key == 2)
                    s = "1 star";
                else
                {
                    s = string.Format("{0:N1} stars", key/2.0);
                }
                result.Add(new TextItem {Name = s, Value = rat[key]});
            }
            // Item order follows the dictionary's key enumeration; the SQL returns ratings in
            // ascending order.
            return result;
        }
        /// <summary>
        /// Same normalization and labelling as GetTrackRatings, applied to the active user's album
        /// ratings in tblalbumrating.
        /// </summary>
        public List<TextItem> GetAlbumRatings(RepositoryBase rep)
        {

            var result = new List<TextItem>();
            var rat = new Dictionary<int, int>();

            var sql = string.Format(@"SELECT Rating, COUNT(AlbumRating_ID) AS count FROM tblalbumrating WHERE user_id={0} AND rating > 0 GROUP BY Rating ORDER BY Rating ASC", HeliumGlobal.Instance.ActiveUserId);
            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    try
                    {
                        var n = 0;
                        var r = DbHelpers.GetDbInt(reader, 0);
                        if (RatingHelper.IsExactRating((byte)r))
                        {
                            n = RatingHelper.DownsizeRating(r);
                        }
                        else
                        {
                            r = RatingHelper.GetClosestRating((byte)r);
                            n = RatingHelper.DownsizeRating(r);
                        }
                        var cnt = DbHelpers.GetDbInt(reader, 1);
                        // Raw ratings that snap to the same key are summed, as in the track
                        // version.
                        if (rat.ContainsKey(n)) rat[n] += cnt;
                        else rat[n] = cnt;
                    }
                    catch
                    {
                    }
                }
            }

            foreach (var key in rat.Keys)
            {
                var s = string.Empty;
                if (key == 2)
                    s = "1 star";
                else
                {
                    s = string.Format("{0:N1} stars", key / 2.0);
                }
                result.Add(new TextItem { Name = s, Value = rat[key] });
            }
            return result;
        }
        /// <summary>
        /// Same normalization and labelling as GetTrackRatings, applied to the active user's artist
        /// ratings in tblartistrating.
        /// </summary>
        public List<TextItem> GetArtistRatings(RepositoryBase rep)
        {

            var result = new List<TextItem>();
            var rat = new Dictionary<int, int>();

            var sql = string.Format(@"SELECT Rating, COUNT(ArtistRating_ID) AS count FROM tblartistrating WHERE user_id={0} AND rating > 0 GROUP BY Rating ORDER BY Rating ASC", HeliumGlobal.Instance.ActiveUserId);
            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    try
                    {
                        var n = 0;
                        var r = DbHelpers.GetDbInt(reader, 0);
                        if (RatingHelper.IsExactRating((byte)r))
                        {
                            n = RatingHelper.DownsizeRating(r);
                        }
                        else
                        {
                            r = RatingHelper.GetClosestRating((byte)r);
                            n = RatingHelper.DownsizeRating(r);
                        }
                        var cnt = DbHelpers.GetDbInt(reader, 1);
                        // Raw ratings that snap to the same key are summed, as in the track
                        // version.
                        if (rat.ContainsKey(n)) rat[n] += cnt;
                        else rat[n] = cnt;
                    }
                    catch
                    {
                    }
                }
            }

            foreach (var key in rat.Keys)
            {
                var s = string.Empty;
                if (key == 2)
                    s = "1 star";
                else
                {
                    s = string.Format("{0:N1} stars", key / 2.0);
                }
                result.Add(new TextItem { Name = s, Value = rat[key] });
            }
            return result;
        }

        /// <summary>
        /// Builds a SELECT from a column expression and an optional condition. The expression, the
        /// where text and GlobalFilter are joined for GenerateFrom, and the query is emitted as
        /// expr, the FROM clause and, only when any condition exists, a WHERE line. On failure it
        /// logs and returns an empty string, which callers check before executing.
        /// </summary>
        private string getGenericSql(string expr, string where)
        {

            // The combined text is also stored in the shared ActiveSql so the catch can report it.
            var sql = expr + " " + where + " " + HeliumGlobal.Instance.GlobalFilter;
            HeliumGlobal.Instance.ActiveSql = sql;
            try
            {
                var fromGenerator = new FromGenerator(Log, false);
                var newFrom = fromGenerator.GenerateFrom(sql, "");
                var stb = new StringBuilder();
                stb.AppendLine(expr);
                stb.AppendLine("FROM " + newFrom);
                var w = string.Empty;
                // The where text is padded with spaces and trimmed later. An empty where together
                // with an empty filter leaves w empty, and no WHERE line is written.
                if(!string.IsNullOrEmpty(where)) w = " "+where+" ";
                if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                {
                  // With both parts present they are joined by AND; for example, where
                  // "tblAlbums.albumname <> ''" and filter F give "WHERE tblAlbums.albumname <> ''
                  // AND F" after trimming. With only the filter, the filter alone becomes the
                  // condition.
                  if(!string.IsNullOrEmpty(w))
                      w += " AND "+DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false);
                  else
                      w =  DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false);

                }
                w = w.Trim();
                if (!string.IsNullOrEmpty(w))
                    stb.AppendLine("WHERE " + w);
                
                return stb.ToString();
                
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("getGenericSql: {0}, sql:{1}, st:{2}", ex.Message, HeliumGlobal.Instance.ActiveSql, ex.StackTrace), null, true);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the active user's played detail ids for the calendar day of date, ordered by
        /// play time, with the matching play timestamps in timePoints at the same index. A null rep
        /// falls back to this repository.
        /// </summary>
        public List<int> GetTrackIdsForDay(DateTime date, RepositoryBase rep, out List<DateTime> timePoints)
        {
            // The window is half-open, running from the day of date up to but excluding the next
            // day, and both bounds are sent as date-only strings, so any time part in date is
            // ignored.
            var endDate = date.AddDays(1);
            var start = formatDate(date);
            var end = formatDate(endDate);
            var ds = new List<int>();
            var repIntern = rep ?? this;
            // timePoints is created fresh on each call, before the query runs.
            timePoints = new List<DateTime>();
            var sql =
                string.Format(
                    @"SELECT detail_id, playeddate FROM tblHistory WHERE (playeddate >= '{0}') AND (playeddate < '{1}') AND (user_id={2}) ORDER BY playeddate",
                    start, end, HeliumGlobal.Instance.ActiveUserId);
            using (var reader = repIntern.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    try
                    {
                        ds.Add(DbHelpers.GetDbInt(reader, 0));
                        timePoints.Add(DbHelpers.GetDbDateTime(reader, 1));
                    }
                    catch
                    {
                        // A failure on any row clears both lists and returns an empty id list, so
                        // the two outputs stay the same length.
                        timePoints.Clear();
                        return new List<int>();
                    }
                }
            }

            return ds;
        }

        /// <summary>
        /// Fills a LibraryStatistics from six queries built by getGenericSql, each honoring
        /// GlobalFilter: track count, albums, artists, labels, genres and total song length. A
        /// query whose builder failed (an empty string) is skipped and leaves its field unchanged.
        /// </summary>
        public LibraryStatistics LibraryStatistics(RepositoryBase rep)
        {
            var stat = new LibraryStatistics();

            var sql = getGenericSql("SELECT count(tblDetail.detail_id)", string.Empty);
            if (!string.IsNullOrEmpty(sql))
            {
                using (DbDataReader reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        // The scalar count sits in a single row; reading it in a loop keeps the
                        // last value read.
                        stat.Tracks = DbHelpers.GetDbInt(reader, 0);
                    }
                }
            }
            stat.Albums = 0;
            // Albums, artists, labels and genres are counted client side by reading every DISTINCT
            // id row and incrementing, so the cost grows with the number of distinct ids. Albums
            // and artists with empty names are excluded.
            sql = getGenericSql("SELECT DISTINCT tblAlbums.album_id", "tblAlbums.albumname <> ''");
            if (!string.IsNullOrEmpty(sql))
            {
                using (DbDataReader reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        stat.Albums++;
                    }
                }
            }
            stat.Artists = 0;
            sql = getGenericSql("SELECT DISTINCT tblArtists.artist_id", "tblArtists.artistname <> ''");
            if (!string.IsNullOrEmpty(sql))
            {
                using (DbDataReader reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        stat.Artists++;
                    }
                }
            }
            stat.Labels = 0;
            sql = getGenericSql("SELECT DISTINCT tblLabels.label_id", string.Empty);
            if (!string.IsNullOrEmpty(sql))
            {
                using (DbDataReader reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        stat.Labels++;
                    }
                }
            }
            stat.Genres = 0;
            sql = getGenericSql("SELECT DISTINCT tblGenres.genre_id", string.Empty);
            if (!string.IsNullOrEmpty(sql))
            {
                using (DbDataReader reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        stat.Genres++;
                    }
                }
            }
            // Sum of tblDetail.songlength over the filtered tracks, stored as Playtime in the
            // column's own unit.
            sql = getGenericSql("SELECT SUM(tblDetail.songlength)", string.Empty);
            if (!string.IsNullOrEmpty(sql))
            {
                using (DbDataReader reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        stat.Playtime = DbHelpers.GetDbInt(reader, 0);
                    }
                }
            }

            return stat;
        }

        /// <summary>
        /// Returns the midnight of the most recent day, counting dt itself, that falls on
        /// startOfWeek. For example, a Wednesday (3) with Monday (1) as the start gives diff 2, so
        /// two days back; a Sunday (0) with a Monday start gives -1, raised to 6, so six days back.
        /// </summary>
        private static DateTime startOfWeek(DateTime dt, DayOfWeek startOfWeek)
        {
            var diff = dt.DayOfWeek - startOfWeek;
            if (diff < 0)
            {
                diff += 7;
            }
            return dt.AddDays(-1 * diff).Date;
        }

        /// <summary>
        /// Counts the active user's plays today, this week, this month, this year and overall, each
        /// with its own count query on tblHistory over a half-open date range from formatDate. Any
        /// exception discards all counts read so far and returns a new empty PlayingStatistics.
        /// </summary>
        public PlayingStatistics PlayingStatistics(RepositoryBase rep)
        {
            try
            {
                var stat = new PlayingStatistics();
                // Today runs from midnight up to midnight of tomorrow.
                var sd = DateTime.Now.Date;
                var td = sd.AddDays(1.0);
                var sql = string.Format("SELECT count(Detail_Id) as cnt FROM tblHistory WHERE (playeddate >= '{0}') AND (playeddate < '{1}') AND (user_id={2})", formatDate(sd),
                                        formatDate(td), HeliumGlobal.Instance.ActiveUserId);
                using (var reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        stat.PlayedToday = DbHelpers.GetDbInt(reader, 0);
                    }
                }

                // The week start comes from the current thread's culture, so the same moment can
                // give different week ranges under different cultures; the range spans seven days
                // from that start.
                var culture = Thread.CurrentThread.CurrentCulture;
                var fday = culture.DateTimeFormat.FirstDayOfWeek;
                var dow = startOfWeek(DateTime.Now, fday);
                td = dow.AddDays(7.0);
                sql = string.Format("SELECT count(Detail_Id) as cnt FROM tblHistory WHERE (playeddate >= '{0}') AND (playeddate < '{1}') AND (user_id={2})", formatDate(dow),
                                        formatDate(td), HeliumGlobal.Instance.ActiveUserId);
                using (var reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        stat.PlayedThisWeek = DbHelpers.GetDbInt(reader, 0);
                    }
                }
                var iY = DateTime.Now.Year;
                var iM = DateTime.Now.Month;
                // The month range starts on the first of the current month.
                sd = new DateTime(iY, iM, 1);
                td = sd.AddDays(DateTime.DaysInMonth(iY, iM));
                td = td.AddDays(1);
                sql = string.Format("SELECT count(Detail_Id) as cnt FROM tblHistory WHERE (playeddate >= '{0}') AND (playeddate < '{1}') AND (user_id={2})", formatDate(sd),
                                        formatDate(td), HeliumGlobal.Instance.ActiveUserId);
                using (var reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        stat.PlayedThisMonth = DbHelpers.GetDbInt(reader, 0);
                    }
                }

                // The year range runs from the first of January up to, but not including, the
                // first of January of the next year.
                sd = new DateTime(iY, 1, 1);
                td = sd.AddYears(1);
                sql = string.Format("SELECT count(Detail_Id) as cnt FROM tblHistory WHERE (playeddate >= '{0}') AND (playeddate < '{1}') AND (user_id={2})", formatDate(sd),
                                        formatDate(td), HeliumGlobal.Instance.ActiveUserId);
                using (var reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        stat.PlayedThisYear = DbHelpers.GetDbInt(reader, 0);
                    }
                }

                // The overall count has no date limit, only the user condition.
                sql = string.Format(@"SELECT count(tblHistory.Detail_ID) AS PlayedCount FROM tblHistory WHERE tblHistory.User_ID={0}", HeliumGlobal.Instance.ActiveUserId);
                using (var reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        stat.PlayedOverall = DbHelpers.GetDbInt(reader, 0);
                    }
                }

                return stat;
            }
            catch
            { }
            return new PlayingStatistics();
        }

        /// <summary>
        /// Number of history rows for the active user, with no global filter or date range; the
        /// scalar is read through the passed repository.
        /// </summary>
        public int TotalPlaysForUser(RepositoryBase rep)
        {
            var sql = string.Format(@"SELECT Count(detail_id) FROM tblHistory WHERE user_id={0}", HeliumGlobal.Instance.ActiveUserId);
            return rep.ExecuteScalarInt(sql);
        }

        /// <summary>
        /// Counts all genre rows through this repository's own connection, ignoring the global
        /// filter and any passed repository.
        /// </summary>
        public int TotalGenres
        {
            get { return ExecuteScalarInt(@"SELECT Count(genre_id) FROM tblGenres"); }
        }

        public int TotalArtists
        {
            get { return ExecuteScalarInt(@"SELECT Count(artist_id) FROM tblArtists"); }
        }

        /// <summary>
        /// Counts the distinct release years in tblAlbums by reading each row, through this
        /// repository's own connection; a 0 or NULL year, if present, counts as one of them.
        /// </summary>
        public int TotalYears
        {
            get
            {
                var cnt = 0;
                var sql = @"SELECT DISTINCT releaseyear FROM tblAlbums";
                using (DbDataReader reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                        cnt++;
                }
                return cnt;
            }
        }

        /// <summary>
        /// Filtered track count: getGenericSql applies GlobalFilter, and any failure while
        /// executing returns 0.
        /// </summary>
        public int TotalTracks(RepositoryBase rep)
        {
            var sql = getGenericSql("SELECT COUNT(tblDetail.detail_id) ", string.Empty);
            try
            {
                return rep.ExecuteScalarInt(sql);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the earliest play time of the active user. It returns null when there is no
        /// history (the aggregate yields DBNull) or when the value is of another type. A null rep
        /// falls back to this repository.
        /// </summary>
        public DateTime? MinimumPlayedDate(RepositoryBase rep)
        {
            var r = rep ?? this;
            var min = r.ExecuteScalar(string.Format("select min(playeddate) from tblhistory where user_id = {0}", HeliumGlobal.Instance.ActiveUserId));
            if (min is DBNull) return null;
            else if (min is DateTime ) return (DateTime) min;
            return null;
        }
        #endregion


        /// <summary>
        /// Library-wide genre ranking: counts genre link rows per non-empty genre name, up to 100
        /// rows, sorted by count and then by name so that ties come out alphabetically. A null rep
        /// falls back to this repository.
        /// </summary>
        public List<TopGenreStatisticsItem> TopGenreStatisticsItems(RepositoryBase rep)
        {
            var repIntern = rep ?? this;
            var sql =
                @"SELECT {0} count(tblGenre_x_Detail.detail_id) as cnt, tblGenres.genreName from tblGenres inner join tblGenre_x_detail on tblGenre_x_detail.genre_id = tblGenres.genre_id where tblGenres.genreName<> '' group by (tblGenres.genrename) order by cnt desc, tblGenres.genreName {1}";
            sql += HeliumGlobal.Instance.GlobalFilter;
            var fromGenerator = new FromGenerator(Log, false);
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT count(tblGenre_x_Detail.detail_id) as cnt, tblGenres.genreName ");
            else
                stb.AppendFormat("SELECT {0} count(tblGenre_x_Detail.detail_id) as cnt, tblGenres.genreName ", topSqlServerLarge);
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            stb.Append("WHERE tblGenres.genreName<> '' ");
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tblGenres.genrename ");
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt desc, tblGenres.genreName " + topMySqlLarge);
            else
                stb.AppendLine("ORDER BY cnt desc, tblGenres.genreName ");
            sql = stb.ToString();

            var ds = new List<TopGenreStatisticsItem>();
            using (DbDataReader reader = repIntern.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    ds.Add(new TopGenreStatisticsItem {Count = DbHelpers.GetDbInt(reader, 0), Genre = DbHelpers.GetDbString(reader, 1)});
                }
            }

            return ds;
        }

        /// <summary>
        /// Library-wide artist ranking of up to 100 rows. Grouping by both name and id keeps
        /// different artists with the same name apart, and the id returned in column 2 becomes
        /// ArtistId. Ties are sorted by name, and empty names and the 'various artists' name are
        /// excluded.
        /// </summary>
        public List<TopArtistsStatisticsItem> TopArtistsStatisticsItems(RepositoryBase rep)
        {
            var repIntern = rep ?? this;
            var sql =
                @"select {0} count(tblArtists.Artist_id) as cnt, tblArtists.ArtistName, tblartists.artist_id from tblArtists inner join tblArtist_x_Detail on tblArtist_x_Detail.artist_id = tblArtists.artist_id inner join tblDetail on tblDetail.detail_id = tblArtist_x_Detail.detail_id where tblartists.artistname<> '' and tblartists.artistname<> 'various artists' group by tblArtists.artistName, tblartists.artist_id order by cnt desc, tblartists.artistname {1}";
            sql += HeliumGlobal.Instance.GlobalFilter;
            var fromGenerator = new FromGenerator(Log, false);
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT count(tblArtists.Artist_id) as cnt, tblArtists.ArtistName, tblartists.artist_id ");
            else
                stb.AppendFormat("SELECT {0} count(tblArtists.Artist_id) as cnt, tblArtists.ArtistName, tblartists.artist_id ", topSqlServerLarge);
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            stb.Append("WHERE tblartists.artistname<> '' and tblartists.artistname<> 'various artists' ");
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tblArtists.artistName, tblartists.artist_id ");
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt desc, tblartists.artistname " + topMySqlLarge);
            else
                stb.AppendLine("ORDER BY cnt desc, tblartists.artistname ");
            sql = stb.ToString();
            var ds = new List<TopArtistsStatisticsItem>();
            using (DbDataReader reader = repIntern.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    ds.Add(new TopArtistsStatisticsItem { Count = DbHelpers.GetDbInt(reader, 0), Artist = DbHelpers.GetDbString(reader, 1), ArtistId = DbHelpers.GetDbInt(reader, 2) });
                }
            }

            return ds;
        }

        /// <summary>
        /// Counts tracks per release year above 0 across the library, up to 100 rows, with ties
        /// ordered by ascending year.
        /// </summary>
        public List<TopYearStatisticsItem> TopYearStatisticsItem(RepositoryBase rep)
        {
            var repIntern = rep ?? this;
            var sql =
                @"select {0} count(tblDetail.Relyear) as cnt, tblDetail.Relyear from tblDetail where tblDetail.Relyear > 0 group by(tblDetail.Relyear) order by cnt desc, tblDetail.Relyear {1}";
            sql += HeliumGlobal.Instance.GlobalFilter;
            var fromGenerator = new FromGenerator(Log, false);
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT count(tblDetail.Relyear) as cnt, tblDetail.Relyear ");
            else
                stb.AppendFormat("SELECT {0} count(tblDetail.Relyear) as cnt, tblDetail.Relyear ", topSqlServerLarge);
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            stb.Append("WHERE (tblDetail.Relyear > 0) ");
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tblDetail.Relyear ");
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt DESC, tblDetail.Relyear " + topMySqlLarge);
            else
                stb.AppendLine("ORDER BY cnt DESC, tblDetail.Relyear ");
            sql = stb.ToString();
            var ds = new List<TopYearStatisticsItem>();
            using (DbDataReader reader = repIntern.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    ds.Add(new TopYearStatisticsItem { Count = DbHelpers.GetDbInt(reader, 0), Year = DbHelpers.GetDbInt(reader, 1) });
                }
            }

            return ds;
        }

        /// <summary>
        /// Counts rows per non-empty label name across the library, up to 100 rows, with ties
        /// ordered by label name; the count is taken over the rows the generated FROM clause joins.
        /// </summary>
        public List<TopLabelStatisticsItem> TopLabelStatisticsItem(RepositoryBase rep)
        {
            var repIntern = rep ?? this;
            var sql =
                @"select {0} count(tbllabels.label_id) as cnt, tbllabels.labelname from tbllabels where tbllabels.labelname <> '' group by(tbllabels.labelname) order by cnt desc, tbllabels.labelname {1}";
            sql += HeliumGlobal.Instance.GlobalFilter;
            var fromGenerator = new FromGenerator(Log, false);
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT count(tblLabels.Label_Id) as cnt, tblLabels.LabelName ");
            else
                stb.AppendFormat("SELECT {0} count(tblLabels.Label_Id) as cnt, tblLabels.LabelName ", topSqlServerLarge);
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            stb.Append("WHERE (tblLabels.LabelName <> '') ");
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tblLabels.LabelName ");
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt DESC, tblLabels.LabelName " + topMySqlLarge);
            else
                stb.AppendLine("ORDER BY cnt DESC, tblLabels.LabelName ");
            sql = stb.ToString();
            var ds = new List<TopLabelStatisticsItem>();
            using (DbDataReader reader = repIntern.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    ds.Add(new TopLabelStatisticsItem { Count = DbHelpers.GetDbInt(reader, 0), Label = DbHelpers.GetDbString(reader, 1) });
                }
            }

            return ds;
        }

        /// <summary>
        /// Play-based genre ranking for the active user, like GetMostPlayedGenres but capped at 100
        /// rows and returned as TopGenreStatisticsItem.
        /// </summary>
        public List<TopGenreStatisticsItem> MostPlayedGenreStatisticsItems(RepositoryBase rep)
        {
            var repIntern = rep ?? this;
            var sql = @"SELECT {0} Count(tblGenres.Genre_ID) as cnt, tblGenres.GenreName FROM tblGenres INNER JOIN tblGenre_x_Detail ON tblGenres.Genre_ID = tblGenre_x_Detail.Genre_ID INNER JOIN tblDetail ON tblGenre_x_Detail.Detail_ID = tblDetail.Detail_ID INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID where (tblGenres.GenreName <> '') and (tblHistory.User_id = {1}) group by tblGenres.GenreName order by cnt desc {2}";
            sql += HeliumGlobal.Instance.GlobalFilter;
            var fromGenerator = new FromGenerator(Log, false);
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT Count(tblGenres.Genre_ID) as cnt, tblGenres.GenreName ");
            else
                stb.AppendFormat("SELECT {0} Count(tblGenres.Genre_ID) as cnt, tblGenres.GenreName ", topSqlServerLarge);
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            stb.AppendFormat("WHERE (tblGenres.GenreName <> '') AND (tblHistory.User_id = {0}) ", HeliumGlobal.Instance.ActiveUserId);
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tblGenres.GenreName ");
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt DESC " + topMySqlLarge);
            else
                stb.AppendLine("ORDER BY cnt DESC ");
            sql = stb.ToString();
            var ds = new List<TopGenreStatisticsItem>();
            using (DbDataReader reader = repIntern.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    ds.Add(new TopGenreStatisticsItem { Count = DbHelpers.GetDbInt(reader, 0), Genre = DbHelpers.GetDbString(reader, 1) });
                }
            }

            return ds;
        }

        /// <summary>
        /// Play-based artist ranking for the active user, up to 100 rows. The executed query also
        /// selects and groups by artist id so that ArtistId can be filled, and unlike
        /// GetMostPlayedArtists it adds no name exclusion.
        /// </summary>
        public List<TopArtistsStatisticsItem> MostPlayedArtistsStatisticsItems(RepositoryBase rep)
        {
            var repIntern = rep ?? this;
            var sql = @"SELECT {0} Count(tblArtists.Artist_ID) as cnt, tblArtists.ArtistName FROM tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID INNER JOIN tblDetail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID where tblHistory.User_id = {1} group by tblArtists.ArtistName order by cnt desc {2}";
            sql += HeliumGlobal.Instance.GlobalFilter;
            var fromGenerator = new FromGenerator(Log, false);
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT Count(tblArtists.Artist_ID) as cnt, tblArtists.ArtistName, tblArtists.Artist_Id ");
            else
                stb.AppendFormat("SELECT {0} Count(tblArtists.Artist_ID) as cnt, tblArtists.ArtistName, tblArtists.Artist_Id ", topSqlServerLarge);
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            stb.AppendFormat("WHERE (tblHistory.User_id = {0}) ", HeliumGlobal.Instance.ActiveUserId);
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tblArtists.ArtistName, tblArtists.Artist_Id ");
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt DESC " + topMySqlLarge);
            else
                stb.AppendLine("ORDER BY cnt DESC ");
            sql = stb.ToString();
            var ds = new List<TopArtistsStatisticsItem>();
            using (DbDataReader reader = repIntern.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    ds.Add(new TopArtistsStatisticsItem { Count = DbHelpers.GetDbInt(reader, 0), Artist = DbHelpers.GetDbString(reader, 1), ArtistId = DbHelpers.GetDbInt(reader, 2) });
                }
            }

            return ds;
        }

        /// <summary>
        /// Play-based release-year ranking for the active user, like GetMostPlayedYears but capped
        /// at 100 rows.
        /// </summary>
        public List<TopYearStatisticsItem> MostPlayedYearStatisticsItems(RepositoryBase rep)
        {
            var repIntern = rep ?? this;
            var sql = @"SELECT {0} count(tblDetail.detail_id) cnt, tblDetail.relyear FROM tblDetail INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID WHERE (tblDetail.relyear > 0) and (tblHistory.User_id = {1}) GROUP BY tblDetail.relyear ORDER BY cnt DESC {2}";
            sql += HeliumGlobal.Instance.GlobalFilter;
            var fromGenerator = new FromGenerator(Log, false);
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT count(tblDetail.detail_id) cnt, tblDetail.relyear ");
            else
                stb.AppendFormat("SELECT {0} count(tblDetail.detail_id) cnt, tblDetail.relyear ", topSqlServerLarge);
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            stb.AppendFormat("WHERE (tblDetail.relyear > 0) AND (tblHistory.User_id = {0}) ", HeliumGlobal.Instance.ActiveUserId);
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tblDetail.relyear ");
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt DESC " + topMySqlLarge);
            else
                stb.AppendLine("ORDER BY cnt DESC ");
            sql = stb.ToString();
            var ds = new List<TopYearStatisticsItem>();
            using (DbDataReader reader = repIntern.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    ds.Add(new TopYearStatisticsItem { Count = DbHelpers.GetDbInt(reader, 0), Year = DbHelpers.GetDbInt(reader, 1) });
                }
            }

            return ds;
        }

        /// <summary>
        /// Builds a cumulative daily count of tracks added with the given itemtype: rows are
        /// counted per added day, then each entry's Count becomes the running total. Any exception
        /// returns an empty list.
        /// </summary>
        public List<FileTypeTrendItem> FileTypeTrend(int fileType, RepositoryBase rep)
        {
            var dts = new List<FileTypeTrendItem>();

            // MySQL groups on DATE(AddedDate) and returns a date. The SQL Server form builds a
            // year-month-day string and zero-pads month and day by formatting them two wide and
            // replacing the leading space with 0, so month 5 becomes "05".
            var sql = string.Format(@"select count(detail_id), DATE(AddedDate) DateOnly from tblDetail where itemtype = {0} group by DateOnly", fileType);
            if (!(Connection.DatabaseType == DatabaseTypes.MySQL))
                sql = @"select count(detail_id), ( ltrim(str(DATEPART(year, AddedDate))) + '-' + REPLACE(str(DATEPART(month, AddedDate), 2), space(1), '0') + '-' + REPLACE(str(DATEPART(day, AddedDate), 2), space(1), '0') ) "+
                    "from tblDetail where itemtype = " + fileType + " group by "+
                        @"( ltrim(str(DATEPART(year, AddedDate))) + '-' + REPLACE(str(DATEPART(month, AddedDate), 2), space(1), '0') + '-' + REPLACE(str(DATEPART(day, AddedDate), 2), space(1), '0') ) ";
            try
            {
                using (var reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        if (Connection.DatabaseType == DatabaseTypes.MySQL)
                        {
                            dts.Add(new FileTypeTrendItem { AddedDate = DbHelpers.GetDbDateTime(reader, 1), Count = DbHelpers.GetDbInt(reader, 0) });
                        }
                        else
                        {
                            var s = DbHelpers.GetDbString(reader, 1);
                            // DateTime.Parse reads the built string with the current culture, and
                            // .Date drops any time part.
                            var dt = DateTime.Parse(s);
                            dts.Add(new FileTypeTrendItem { AddedDate = dt.Date, Count = DbHelpers.GetDbInt(reader, 0) });
                        }
                    }
                }
                // The running total follows the order in which rows were read, since the query has
                // no ORDER BY; for example, daily counts 3, 2, 4 become 3, 5, 9.
                if (dts.Count >= 2)
                {
                    for (var i = 1; i < dts.Count; i++)
                    {
                        dts[i].Count += dts[i - 1].Count;
                    }
                }
                // A single day is duplicated one day later with the same count, so the result
                // holds two points.
                if (dts.Count == 1)
                {
                    dts.Add(new FileTypeTrendItem { AddedDate = dts[0].AddedDate.AddDays(1.0), Count = dts[0].Count });
                }
                return dts;
            }
            catch
            {
                return new List<FileTypeTrendItem>();
            }
        }

        /// <summary>
        /// Returns one item per calendar day for the given user, from the first grouped day up to
        /// yesterday, with that day's play count or 0 when nothing was played. On failure the error
        /// and the SQL are logged and the list built so far is returned.
        /// </summary>
        public List<FileTypeTrendItem> PlayTrend(int userId, RepositoryBase rep)
        {
            var sql = string.Format(@"select count(detail_id), DATE(PlayedDate) DateOnly from tblHistory where user_id = {0} group by DateOnly", userId);
            var dts = new List<FileTypeTrendItem>();
            try
            {
                if (!(Connection.DatabaseType == DatabaseTypes.MySQL))
                    sql =@"select count(detail_id), ( ltrim(str(DATEPART(year, PlayedDate))) + '-' + REPLACE(str(DATEPART(month, PlayedDate), 2), space(1), '0') + '-' + REPLACE(str(DATEPART(day, PlayedDate), 2), space(1), '0') ) "
                         + "from tblHistory where user_id = "+userId+" group by "
                         + @"( ltrim(str(DATEPART(year, PlayedDate))) + '-' + REPLACE(str(DATEPART(month, PlayedDate), 2), space(1), '0') + '-' + REPLACE(str(DATEPART(day, PlayedDate), 2), space(1), '0') ) ";
                // Keyed by day so the gap-filling walk below can look days up; Add throws on a
                // repeated day, which ends in the catch.
                var itemsByDate = new Dictionary<DateTime, FileTypeTrendItem>();
                using (var reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        DateTime dt;
                        var i = 0;
                        if (Connection.DatabaseType == DatabaseTypes.MySQL)
                        {
                            dt = DbHelpers.GetDbDateTime(reader, 1);
                        i = DbHelpers.GetDbInt(reader, 0);
                    }
                        else
                        {
                            var s = DbHelpers.GetDbString(reader, 1);
                            dt = DateTime.Parse(s).Date;
                            i = DbHelpers.GetDbInt(reader, 0);
                        }
                        itemsByDate.Add(dt, new FileTypeTrendItem {AddedDate = dt, Count = i});
                    }
                }
                // No history rows means an empty list.
                if (itemsByDate.Count == 0) return dts;
                // The walk starts at the date of the first key the dictionary yields.
                var last = itemsByDate.Keys.First();
                var now = DateTime.Now.Date;
                var cur = last.Date;
                // The loop stops before today, so today's plays are not in the result. For
                // example, day D with 4 plays and day D+2 with 2 plays, with today being D+4, give
                // D:4, D+1:0, D+2:2, D+3:0.
                while (cur < now.Date)
                {
                    if (itemsByDate.ContainsKey(cur))
                    {
                        var item = itemsByDate[cur];
                        dts.Add(new FileTypeTrendItem { AddedDate = cur, Count = item.Count });
                    }
                    else
                    {
                        dts.Add(new FileTypeTrendItem { AddedDate = cur, Count = 0 });
                    }
                    cur = cur.AddDays(1.0);
                }
                return dts;
            }
            catch(Exception ex)
            {
                // dts is still empty if the failure came while reading, because it is filled only
                // after the reader loop.
                Log.Error(string.Format("PlayTrend: {0}, st:{1}, sql:{2}", ex.Message, ex.StackTrace, sql), null, false);
                return dts;
            }
            
        }

        /// <summary>
        /// Cumulative daily count of tracks added across all item types, skipping rows with no
        /// AddedDate; the running total follows the order in which rows are read. Exceptions are
        /// not caught here.
        /// </summary>
        public List<FileTypeTrendItem> AddedTrend(RepositoryBase rep)
        {
            var dts = new List<FileTypeTrendItem>();
            var sql =
                @"select count(detail_id), DATE(AddedDate) DateOnly from tblDetail where addeddate is not null  group by Date(AddedDate)";
            if (!(Connection.DatabaseType == DatabaseTypes.MySQL))
                sql = @"select count(detail_id), ( ltrim(str(DATEPART(year, AddedDate))) + '-' + REPLACE(str(DATEPART(month, AddedDate), 2), space(1), '0') + '-' + REPLACE(str(DATEPART(day, AddedDate), 2), space(1), '0') ) "
                         + "from tblDetail where AddedDate is not null group by "
                         + @"( ltrim(str(DATEPART(year, AddedDate))) + '-' + REPLACE(str(DATEPART(month, AddedDate), 2), space(1), '0') + '-' + REPLACE(str(DATEPART(day, AddedDate), 2), space(1), '0') ) ";
            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    if (Connection.DatabaseType == DatabaseTypes.MySQL)
                    {
                        dts.Add(new FileTypeTrendItem { AddedDate = DbHelpers.GetDbDateTime(reader, 1), Count = DbHelpers.GetDbInt(reader, 0) });
                    }
                    else
                    {
                        var s = DbHelpers.GetDbString(reader, 1);
                        var dt = DateTime.Parse(s);
                        dts.Add(new FileTypeTrendItem { AddedDate = dt.Date, Count = DbHelpers.GetDbInt(reader, 0) });
                    }
                }
            }
            // Each Count becomes the sum of itself and all earlier counts.
            if (dts.Count >= 2)
            {
                for (var i = 1; i < dts.Count; i++)
                {
                    dts[i].Count += dts[i - 1].Count;
                }
            }
            return dts;
        }

        /// <summary>
        /// Returns 11 items, each counting the active user's plays in a one-day window that starts
        /// a fixed distance back from now: 1 and 2 weeks; 1, 3, 6 and 9 months; and 1 to 5 years.
        /// Titles come from the passed translation lookup, with the number formatted into the X
        /// variants.
        /// </summary>
        public List<PlayedTimeAgoItem> PlayedHistoryItems(Func<string, string> getTranslationString, RepositoryBase rep)
        {
            // Both bounds are date-only strings compared with >= and <=, so the window starts on
            // the start day and ends at the following day's date string.
            var sql = "select count(history_id) from tblHistory where playeddate >= '{0}' and playeddate <= '{1}' and user_id = {2}";
            var dts = new List<PlayedTimeAgoItem>();
            var startDay = DateTime.Now.AddDays(-7);
            var endDay = startDay.AddDays(1);
            // Date keeps startDay with the current time of day, while the query uses only its date
            // part.
            var fsql = string.Format(sql, startDay.ToString("yyyy-MM-dd"), endDay.ToString("yyyy-MM-dd"), HeliumGlobal.Instance.ActiveUserId);
            var cnt = rep.ExecuteScalarAsInt(fsql, -1);
            dts.Add(new PlayedTimeAgoItem { Count = cnt, Title = getTranslationString("Stat_OneWeekAgo"), Date = startDay });
            startDay = DateTime.Now.AddDays(-14);
            endDay = startDay.AddDays(1);
            fsql = string.Format(sql, startDay.ToString("yyyy-MM-dd"), endDay.ToString("yyyy-MM-dd"), HeliumGlobal.Instance.ActiveUserId);
            cnt = rep.ExecuteScalarAsInt(fsql, -1);
            dts.Add(new PlayedTimeAgoItem { Count = cnt, Title = string.Format(getTranslationString("Stat_XWeeksAgo"),2), Date=startDay});

            // AddMonths clamps to the last day of a shorter month; for example, one month before
            // the 31st of a month that follows a 30-day month lands on the 30th.
            startDay = DateTime.Now.AddMonths(-1);
            endDay = startDay.AddDays(1);
            fsql = string.Format(sql, startDay.ToString("yyyy-MM-dd"), endDay.ToString("yyyy-MM-dd"), HeliumGlobal.Instance.ActiveUserId);
            cnt = rep.ExecuteScalarAsInt(fsql, -1);
            dts.Add(new PlayedTimeAgoItem { Count = cnt, Title = getTranslationString("Stat_OneMonthAgo"), Date = startDay });
            startDay = DateTime.Now.AddMonths(-3);
            endDay = startDay.AddDays(1);
            fsql = string.Format(sql, startDay.ToString("yyyy-MM-dd"), endDay.ToString("yyyy-MM-dd"), HeliumGlobal.Instance.ActiveUserId);
            cnt = rep.ExecuteScalarAsInt(fsql, -1);
            dts.Add(new PlayedTimeAgoItem { Count = cnt, Title = string.Format(getTranslationString("Stat_XMonthsAgo"), 3), Date = startDay });
            startDay = DateTime.Now.AddMonths(-6);
            endDay = startDay.AddDays(1);
            fsql = string.Format(sql, startDay.ToString("yyyy-MM-dd"), endDay.ToString("yyyy-MM-dd"), HeliumGlobal.Instance.ActiveUserId);
            cnt = rep.ExecuteScalarAsInt(fsql, -1);
            dts.Add(new PlayedTimeAgoItem { Count = cnt, Title = string.Format(getTranslationString("Stat_XMonthsAgo"), 6), Date = startDay });
            startDay = DateTime.Now.AddMonths(-9);
            endDay = startDay.AddDays(1);
            fsql = string.Format(sql, startDay.ToString("yyyy-MM-dd"), endDay.ToString("yyyy-MM-dd"), HeliumGlobal.Instance.ActiveUserId);
            cnt = rep.ExecuteScalarAsInt(fsql, -1);
            dts.Add(new PlayedTimeAgoItem { Count = cnt, Title = string.Format(getTranslationString("Stat_XMonthsAgo"), 9), Date = startDay });

            // i = 1 uses the singular title key; values 2 to 5 are formatted into the plural key.
            for (var i = 1; i <= 5; i++)
            {
                startDay = DateTime.Now.AddYears(-i);
                endDay = startDay.AddDays(1);
                fsql = string.Format(sql, startDay.ToString("yyyy-MM-dd"), endDay.ToString("yyyy-MM-dd"), HeliumGlobal.Instance.ActiveUserId);
                cnt = rep.ExecuteScalarAsInt(fsql, -1);
                dts.Add(new PlayedTimeAgoItem { Count = cnt, Title = i == 1 ? getTranslationString("Stat_OneYearAgo") : string.Format(getTranslationString("Stat_XYearsAgo"), i), Date = startDay });
            }
            return dts;
        }


        /// <summary>
        /// Counts tracks per tblDetail.ItemType, honoring GlobalFilter, up to eight rows; Name is
        /// the numeric item type as text.
        /// </summary>
        public List<TextItem> GetTopFiletypes(RepositoryBase rep)
        {
            var dts = new List<TextItem>();
            var sql =
                @"SELECT {0} COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ItemType FROM tblDetail GROUP BY tblDetail.ItemType ORDER BY cnt DESC {1}";
            sql += HeliumGlobal.Instance.GlobalFilter;
            var fromGenerator = new FromGenerator(Log, false);
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ItemType ");
            else
                stb.AppendFormat("SELECT {0} COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ItemType ", topSqlServer);
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            // Without a filter no WHERE is written at all, since this query has no fixed
            // condition.
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat("WHERE ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tblDetail.ItemType ");
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt DESC " + topMySql);
            else
                stb.AppendLine("ORDER BY cnt DESC ");
            sql = stb.ToString();

            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    var dt = new TextItem { Name = DbHelpers.GetDbInt(reader, 1).ToString(), Value = DbHelpers.GetDbInt(reader, 0) };
                    dts.Add(dt);
                }
            }
            return dts;
        }

        /// <summary>
        /// Counts tbldetail Album_id values per label id, skipping the label id given as emptyId,
        /// up to eight rows. Returns LookupItem rows with ForeignId = label id and Value = count.
        /// </summary>
        public List<LookupItem> GetTopLabels(RepositoryBase rep, int emptyId)
        {
            var dts = new List<LookupItem>();

            var sql =
                @"SELECT TOP 8 COUNT(tbldetail.Album_id) as cnt, tbllabels_x_detail.label_id FROM tbldetail INNER JOIN tbllabels_x_detail ON tbllabels_x_detail.detail_id = tbldetail.detail_id WHERE tbllabels_x_detail.label_id<> 1 GROUP BY tbllabels_x_detail.label_id ORDER BY cnt DESC ";
            sql += HeliumGlobal.Instance.GlobalFilter;
            var fromGenerator = new FromGenerator(Log, false);
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT COUNT(tbldetail.Album_id) as cnt, tbllabels_x_detail.label_id ");
            else
                stb.AppendFormat("SELECT {0} COUNT(tbldetail.Album_id) as cnt, tbllabels_x_detail.label_id ", topSqlServer);
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            // emptyId is formatted into the executed WHERE.
            stb.AppendFormat("WHERE tbllabels_x_detail.label_id <> {0} ", emptyId);
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tbllabels_x_detail.label_id ");
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt DESC " + topMySql);
            else
                stb.AppendLine("ORDER BY cnt DESC ");
            sql = stb.ToString();



            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    var dt = new LookupItem { ForeignId = DbHelpers.GetDbInt(reader, 1), Value = DbHelpers.GetDbInt(reader, 0) };
                    dts.Add(dt);
                }
            }

            return dts;
        }

        /// <summary>
        /// Counts tracks per tblDetail.ReleaseType, honoring GlobalFilter, up to eight rows; Name
        /// is the release type number as text.
        /// </summary>
        public List<TextItem> GetTopReleaseTypes(RepositoryBase rep)
        {
            var dts = new List<TextItem>();

            var sql =
                @"SELECT {0} COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ItemType FROM tblDetail GROUP BY tblDetail.ItemType ORDER BY cnt DESC {1}";
            sql += HeliumGlobal.Instance.GlobalFilter;
            var fromGenerator = new FromGenerator(Log, false);
            var newFrom = fromGenerator.GenerateFrom(sql, "");
            var stb = new StringBuilder();
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.Append("SELECT COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ReleaseType ");
            else
                stb.AppendFormat("SELECT {0} COUNT(tblDetail.Detail_ID) as cnt, tblDetail.ReleaseType ", topSqlServer);
            stb.AppendLine("");
            stb.AppendLine("FROM " + newFrom);
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                stb.AppendFormat("WHERE ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
            stb.AppendLine("");
            stb.AppendLine("GROUP BY tblDetail.ReleaseType ");
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                stb.AppendLine("ORDER BY cnt DESC " + topMySql);
            else
                stb.AppendLine("ORDER BY cnt DESC ");
            sql = stb.ToString();

            using (var reader = rep.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    var dt = new TextItem { Name = DbHelpers.GetDbInt(reader, 1).ToString(), Value = DbHelpers.GetDbInt(reader, 0) };
                    dts.Add(dt);
                }
            }
            return dts;
        }

        /// <summary>
        /// Counts albums per release year above 0 in ascending year order, with no row cap; Name is
        /// the year as text and Value the album count. Exceptions are swallowed and the rows read
        /// so far are returned.
        /// </summary>
        public List<TextItem> GetGetReleasesByReleaseYear(RepositoryBase rep)
        {
            var dts = new List<TextItem>();
            try
            {
                var sql = "SELECT tblAlbums.ReleaseYear, COUNT(tblAlbums.Album_ID) FROM tblalbums WHERE tblAlbums.ReleaseYear > 0 GROUP BY tblAlbums.ReleaseYear ORDER BY tblAlbums.ReleaseYear ASC";
                sql += HeliumGlobal.Instance.GlobalFilter;
                // This is the only FromGenerator in the class created with true as its second
                // argument.
                var fromGenerator = new FromGenerator(Log, true);
                var newFrom = fromGenerator.GenerateFrom(sql, "");
                var stb = new StringBuilder();
                stb.Append("SELECT tblAlbums.ReleaseYear, COUNT(tblAlbums.Album_ID) ");
                stb.AppendLine("");
                stb.AppendLine("FROM " + newFrom);
                stb.Append("WHERE tblAlbums.ReleaseYear > 0  ");
                if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                    stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
                stb.AppendLine("");
                stb.AppendLine("GROUP BY tblAlbums.ReleaseYear  ");
                // Both dialect branches append the same ORDER BY, since no cap is applied here.
                if (Connection.DatabaseType == DatabaseTypes.MySQL)
                    stb.AppendLine("ORDER BY tblAlbums.ReleaseYear ASC ");
                else
                    stb.AppendLine("ORDER BY tblAlbums.ReleaseYear ASC ");
                sql = stb.ToString();
                using (var reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        // Column 0 is the year and column 1 the count, the reverse of the chart
                        // methods above.
                        var dt = new TextItem { Name = DbHelpers.GetDbInt(reader, 0).ToString(), Value = DbHelpers.GetDbInt(reader, 1) };
                        dts.Add(dt);
                    }
                }
            }
            catch
            {
            }
            return dts;
        }

        /// <summary>
        /// Same as GetGetReleasesByReleaseYear, but counts tracks per tblDetail.recyear above 0,
        /// with Name holding the recording year as text.
        /// </summary>
        public List<TextItem> GetGetReleasesByRecordingYear(RepositoryBase rep)
        {
            var dts = new List<TextItem>();
            try
            {
                var sql = "SELECT tblDetail.recyear, Count(tblDetail.Detail_ID) FROM tbldetail WHERE tblDetail.recyear > 0 GROUP BY tblDetail.recyear ORDER BY tblDetail.recyear ASC";
                sql += HeliumGlobal.Instance.GlobalFilter;
                var fromGenerator = new FromGenerator(Log, false);
                var newFrom = fromGenerator.GenerateFrom(sql, "");
                var stb = new StringBuilder();
                stb.Append("SELECT tblDetail.recyear, COUNT(tblDetail.Detail_Id) ");
                stb.AppendLine("");
                stb.AppendLine("FROM " + newFrom);
                stb.Append("WHERE tblDetail.Recyear > 0  ");
                if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                    stb.AppendFormat(" AND ({0}) ", DbHelpers.FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter, false));
                stb.AppendLine("");
                stb.AppendLine("GROUP BY tblDetail.RecYear  ");
                if (Connection.DatabaseType == DatabaseTypes.MySQL)
                    stb.AppendLine("ORDER BY tblDetail.RecYear ASC ");
                else
                    stb.AppendLine("ORDER BY tblDetail.RecYear ASC ");
                sql = stb.ToString();
                using (var reader = rep.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        var dt = new TextItem { Name = DbHelpers.GetDbInt(reader, 0).ToString(), Value = DbHelpers.GetDbInt(reader, 1) };
                        dts.Add(dt);
                    }
                }
            }
            catch
            {
            }
            return dts;
        }

    }
}
