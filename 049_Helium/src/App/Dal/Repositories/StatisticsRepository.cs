/*
 * Reads listening and library statistics from the database and shapes them into lists, totals and
 * chart rows. Each query's text comes from StatisticsSqlRepository, and most calls pick it by the
 * connection's database type. Most per-user queries bind the active user id from
 * HeliumGlobal.Instance. Where a method opens a connection itself, the connection comes from this
 * repository's GetConnection, and the reader runs either through the passed RepositoryBase or
 * through this repository. Results are mapped by column position, so the column order of each SQL
 * text is part of the contract. Failure handling differs per method: some log and return what was
 * read, some return empty or default results, and some let the exception reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Dal.Helpers;
using Helium.App.Dal.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Types;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Repositories
{
  public class StatisticsRepository : RepositoryBase, IStatisticsDal
  {
    private const int MaxTopIemsSmall = 8;
    private const int MaxTopItemsLarge = 100;

    public StatisticsRepository(IConnection connection, IImLog log, IExtendedLogging extendedLogging, IConnectionProps connectionProps,
      IFromGenerator fromGenerator) : base(connection, log,extendedLogging, connectionProps, fromGenerator)
    { }

    /// <summary>
    /// Lists the active user's most played genres, with the name from column 1 and the count from
    /// column 0. Reordering the SQL's select list breaks this mapping. Any failure while opening or
    /// reading is logged with the SQL text, and the rows read so far are returned, so callers get a
    /// possibly empty list rather than an exception.
    /// </summary>
    public async Task<List<TextItem>> GetMostPlayedGenresAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetMostPlayedGenresSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopIemsSmall),
          new("@userid", HeliumGlobal.Instance.ActiveUserId)
        };
      var res = new List<TextItem>();

      try
      {
        // The connection comes from this repository while the command runs through rep. Both are
        // disposed when the try block exits, including on failure.
        using var con = GetConnection;
        await using var reader = await rep.ExecuteReaderAsync(sql,con,p);
        while (await reader.ReadAsync())
        {
          res.Add(new TextItem
          {
            Name = await DbHelpers.GetDbStringAsync(reader, 1),
            Value = await DbHelpers.GetDbIntAsync(reader, 0)
          });
        }
      }
      catch (Exception e)
      {
        // Only the exception message is logged, together with the full query text.
        Log.Warning("--Could not execute " + sql + "\n" + e.Message);
      }

      return res;
    }

    /// <summary>
    /// Same shape as GetMostPlayedGenresAsync: name from column 1, count from column 0, and
    /// failures logged with the rows read so far returned.
    /// </summary>
    public async Task<List<TextItem>> GetMostPlayedArtistsAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetMostPlayedArtistsSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopIemsSmall),
          new("@userid", HeliumGlobal.Instance.ActiveUserId)
        };
      var res = new List<TextItem>();

      try
      {
        using var con = GetConnection;
        await using var reader = await rep.ExecuteReaderAsync(sql,con,p);
        while (await reader.ReadAsync())
        {
          res.Add(new TextItem
          {
            Name = await DbHelpers.GetDbStringAsync(reader, 1),
            Value = await DbHelpers.GetDbIntAsync(reader, 0)
          });
        }
      }
      catch (Exception e)
      {
        Log.Warning("--Could not execute " + sql + "\n" + e.Message);
      }

      return res;
    }

    /// <summary>
    /// The year is read as an integer from column 1 and turned into text for Name, while the count
    /// comes from column 0.
    /// </summary>
    public async Task<List<TextItem>> GetMostPlayedYearsAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetMostPlayedYearsSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopIemsSmall),
          new("@userid", HeliumGlobal.Instance.ActiveUserId)
        };
      var res = new List<TextItem>();

      try
      {
        using var con = GetConnection;
        await using var reader = await rep.ExecuteReaderAsync(sql,con,p);
        while (await reader.ReadAsync())
        {
          res.Add(new TextItem
          {
            Name = (await DbHelpers.GetDbIntAsync(reader, 1)).ToString(),
            Value = await DbHelpers.GetDbIntAsync(reader, 0)
          });
        }
      }
      catch (Exception ex)
      {
        Log.Warning("--Could not execute " + sql + "\n" + ex.Message);
      }

      return res;
    }

    public async Task<List<TextItem>> GetTopGenresAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetTopGenresSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopIemsSmall)
        };
      var res = new List<TextItem>();

      try
      {
        using var con = GetConnection;
        await using var reader = await rep.ExecuteReaderAsync(sql,con,p);
        while (await reader.ReadAsync())
        {
          res.Add(new TextItem
          {
            Name = await DbHelpers.GetDbStringAsync(reader, 1),
            Value = await DbHelpers.GetDbIntAsync(reader, 0)
          });
        }
      }
      catch (Exception e)
      {
        Log.Warning("--Could not execute " + sql + "\n" + e.Message);
      }

      return res;
    }

    /// <summary>
    /// Same mapping and failure handling as GetTopGenresAsync, but with the artists SQL.
    /// </summary>
    public async Task<List<TextItem>> GetTopArtistsAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetTopArtistsSql(Connection.DatabaseType);

      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopIemsSmall),
        };
      var res = new List<TextItem>();

      try
      {
        using var con = GetConnection;
        await using var reader = await rep.ExecuteReaderAsync(sql,con,p);
        while (await reader.ReadAsync())
        {
          res.Add(new TextItem
          {
            Name = await DbHelpers.GetDbStringAsync(reader, 1),
            Value = await DbHelpers.GetDbIntAsync(reader, 0)
          });
        }
      }
      catch (Exception e)
      {
        Log.Warning("--Could not execute " + sql + "\n" + e.Message);
      }

      return res;
    }

    public async Task<List<TextItem>> GetTopYearsAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetTopYearsSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopIemsSmall)
        };
      var res = new List<TextItem>();

      try
      {
        using var con = GetConnection;
        await using var reader = await rep.ExecuteReaderAsync(sql,con,p);
        while (await reader.ReadAsync())
        {
          res.Add(new TextItem
          {
            Name = (await DbHelpers.GetDbIntAsync(reader, 1)).ToString(),
            Value = await DbHelpers.GetDbIntAsync(reader, 0)
          });
        }
      }
      catch (Exception ex)
      {
        Log.Warning("--Could not execute " + sql + "\n" + ex.Message);
      }

      return res;
    }

    /// <summary>
    /// The name comes from column 2 and the count from column 0; column 1 is not read here.
    /// </summary>
    public async Task<List<TextItem>> GetTopCountriesAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetTopCountriesSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopIemsSmall)
        };
      var res = new List<TextItem>();

      try
      {
        using var con = GetConnection;
        await using var reader = await rep.ExecuteReaderAsync(sql,con,p);
        while (await reader.ReadAsync())
        {
          res.Add(new TextItem
          {
            Name = await DbHelpers.GetDbStringAsync(reader, 2),
            Value = await DbHelpers.GetDbIntAsync(reader, 0)
          });
        }
      }
      catch (Exception e)
      {
        Log.Warning("--Could not execute " + sql + "\n" + e.Message);
      }

      return res;
    }

    /// <summary>
    /// Returns 31 daily entries, ending one day after today, each holding that day's play count for
    /// the active user. The day keys are built first with zero counts, so days without plays still
    /// appear. InternalGetPlayedThisMonth then fills them from rows between 29 days ago and two
    /// days ahead, both taken at the current time of day. Reader failures inside that helper reach
    /// the caller.
    /// </summary>
    public async Task<List<TextItem>> GetPlayedThisMonthAsync(RepositoryBase rep)
    {
      var today = DateTime.Now;
      today = today.AddDays(-29);

      var tomorrow = DateTime.Now;
      tomorrow = tomorrow.AddDays(2);

      var date = today;

      var source = new Dictionary<DateTime, int>();
      // Starting 29 days back and adding 31 days: with today counted as day 30, the last key is
      // tomorrow.
      for (var dateIterator = 1; dateIterator <= 31; dateIterator++)
      {
        // Keys are midnight dates so they match the day truncation applied to each row in
        // InternalGetPlayedThisMonth.
        var dt = new DateTime(date.Year, date.Month, date.Day);
        source[dt] = 0;
        date = date.AddDays(1);
      }

      // The returned dictionary replaces source. It has the same keys in the same insertion order,
      // with the counts filled in.
      source = await InternalGetPlayedThisMonth(today, tomorrow, source);

      var res = new List<TextItem>();

      var x = 1;
      foreach (var entry in source)
      {
        // Tag is the 1-based position, TimePoint is the day itself, and Name uses the current
        // culture's short date format.
        res.Add(new TextItem { Name = entry.Key.ToShortDateString(), Tag = x, Value = source[entry.Key], TimePoint = entry.Key });
        x++;
      }

      return res;
    }

    /// <summary>
    /// Counts one play per returned row by truncating column 1 to its calendar day and incrementing
    /// that day's entry. A row whose day is not among the prebuilt keys throws on lookup; it is
    /// logged and skipped, so only days already in source are counted. Opening the connection or
    /// starting the reader is not guarded here.
    /// </summary>
    private async Task<Dictionary<DateTime, int>> InternalGetPlayedThisMonth(DateTime startDate, DateTime endDate,
      Dictionary<DateTime, int> source)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.PlayedThisMonth(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@startd", startDate),
          new("@endd", endDate),
          new("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

      // Copies only the keys, with zero counts, into a new dictionary and leaves the caller's
      // dictionary untouched.
      var res = new Dictionary<DateTime, int>();
      foreach(var item in source)
        res[item.Key] = 0;

      using var con = GetConnection;
      await using var reader = await ExecuteReaderAsync(sql,con,p);
      while (await reader.ReadAsync())
      {
        try
        {
          await DbHelpers.GetDbIntAsync(reader, 0);
          var dt = DbHelpers.GetDbDateTime(reader, 1);
          var day = new DateTime(dt.Year, dt.Month, dt.Day);
          // Each row adds exactly one to its day, whatever value column 0 holds.
          res[day] = res[day] + 1;
        }
        catch (Exception e)
        {
          Log.Warning("Error InternalGetPlayedThisMonth: " + e.Message);
        }
      }

      return res;
    }

    /// <summary>
    /// Builds 24 slots named "0" to "23" before querying, so hours without plays keep a default
    /// Value. Column 0 is used directly as the slot index and column 1 as the count. An index
    /// outside 0 to 23 throws; it is logged and only that row is skipped. This query binds no
    /// parameters.
    /// </summary>
    public async Task<List<TextItem>> GetPlayedHoursAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.PlayedHours(Connection.DatabaseType);
      var res = new List<TextItem>();
      for (var dateIterator = 0; dateIterator < 24; dateIterator++)
      {
        res.Add(new TextItem { Name = dateIterator.ToString() });
      }

      using var con = GetConnection;
      await using var reader = await rep.ExecuteReaderAsync(sql,con);
      while (await reader.ReadAsync())
      {
        try
        {
          var index = await DbHelpers.GetDbIntAsync(reader, 0);
          res[index].Value = await DbHelpers.GetDbIntAsync(reader, 1);
        }
        catch (Exception e)
        {
          Log.Warning("Error GetPlayedHoursAsync: " + e.Message);
        }
      }

      return res;
    }

    /// <summary>
    /// Slot order follows the current thread culture. Cultures whose week starts on Sunday get
    /// Sunday to Saturday, and any other first day gets Monday to Sunday. Column 0 is taken as a
    /// position in whichever order was built, so index 0 names Sunday in the first order and Monday
    /// in the second. Indexes of 7 or more are skipped silently, while a negative index throws and
    /// is logged.
    /// </summary>
    public async Task<List<TextItem>> GetPlayedDaysAsync(RepositoryBase rep)
    {
      var res = new List<TextItem>();
      if (Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek == DayOfWeek.Sunday)
      {
        for (var i = 0; i < 7; i++)
        {
          // Casting 0 to 6 to DayOfWeek yields Sunday to Saturday. Name is the enum's English
          // name, not a localized one.
          res.Add(new TextItem { Name = ((DayOfWeek)i).ToString() });
        }
      }
      else
      {
        var add = new List<DayOfWeek>
        {
          DayOfWeek.Monday,
          DayOfWeek.Tuesday,
          DayOfWeek.Wednesday,
          DayOfWeek.Thursday,
          DayOfWeek.Friday,
          DayOfWeek.Saturday,
          DayOfWeek.Sunday
        };
        foreach (var d in add)
        {
          res.Add(new TextItem { Name = d.ToString() });
        }
      }

      // Binds only the active user id; there is no row limit, since at most seven slots can be
      // filled.
      var sql = Repositories.Sql.StatisticsSqlRepository.PlayedWeekdays(Connection.DatabaseType);

      var p = new List<DatabaseParameter>
        {
          new("@userid", HeliumGlobal.Instance.ActiveUserId)
        };
      using var con = GetConnection;
      await using var reader = await rep.ExecuteReaderAsync(sql,con,p);
      while (await reader.ReadAsync())
      {
        try
        {
          var index = await DbHelpers.GetDbIntAsync(reader, 0);
          if (index < res.Count)
            res[index].Value = await DbHelpers.GetDbIntAsync(reader, 1);
        }
        catch (Exception e)
        {
          Log.Warning("Error GetPlayedDaysAsync: " + e.Message);
        }
      }

      return res;
    }

    /// <summary>
    /// Builds 53 slots named "1" to "53". Week n from column 0 goes to slot n-1, and week 0 is
    /// folded into slot 0 with week 1. Because each row assigns rather than adds, whichever of
    /// those two rows comes last wins. Indexes above 53 or below 0 throw and are logged per row. No
    /// parameters are bound.
    /// </summary>
    public async Task<List<TextItem>> GetPlayedWeeksAsync(RepositoryBase rep)
    {
      var res = new List<TextItem>();
      for (var dateIterator = 1; dateIterator < 54; dateIterator++)
      {
        res.Add(new TextItem { Name = dateIterator.ToString() });
      }

      var sql = Repositories.Sql.StatisticsSqlRepository.PlayedWeeks(Connection.DatabaseType);
      using var con = GetConnection;
      await using var reader = await rep.ExecuteReaderAsync(sql, con);
      while (await reader.ReadAsync())
      {
        try
        {
          var index = await DbHelpers.GetDbIntAsync(reader, 0);
          // Example: a row (10, 4) sets slot 9, named "10", to 4.
          res[index != 0 ? index - 1 : index].Value = await DbHelpers.GetDbIntAsync(reader, 1);
        }
        catch (Exception ex)
        {
          Log.Warning("Error GetPlayedWeeksAsync: " + ex.Message);
        }
      }

      return res;
    }

    /// <summary>
    /// Turns downsized rating keys into labels by halving them: key 2 gives "1 star", key 7 gives
    /// "3.5 stars" and key 10 gives "5.0 stars". The decimal separator follows the current culture.
    /// The output follows the dictionary's key enumeration and is not sorted by rating.
    /// </summary>
    private static List<TextItem> ConvertRatingsToResult(Dictionary<int, int> dict)
    {
      var res = new List<TextItem>();
      foreach (var key in dict.Keys)
      {
        var name = key == 2 ? "1 star" : $"{key / 2.0:N1} stars";
        res.Add(new TextItem { Name = name, Value = dict[key] });
      }

      return res;
    }
    
    /// <summary>
    /// Reads (rating, count) rows for the active user. A value that RatingHelper.IsExactRating
    /// rejects is first replaced by GetClosestRating, and then DownsizeRating produces the
    /// dictionary key. Counts that land on the same key are summed, so several stored values can
    /// merge into one bucket. A failing row is logged and skipped, while connection or reader setup
    /// failures propagate.
    /// </summary>
    private async Task<Dictionary<int,int>> GetRatingStatistics(string sql)
    {
      var p = new List<DatabaseParameter>
      {
        new("@userid", HeliumGlobal.Instance.ActiveUserId)
      };
      var dict = new Dictionary<int, int>();
      
      using var con = GetConnection;
      await using var reader = await ExecuteReaderAsync(sql, con, p);
      while (await reader.ReadAsync())
      {
        try
        {
          var dbRating = await DbHelpers.GetDbIntAsync(reader, 0);
          if (!RatingHelper.IsExactRating((byte)dbRating))
          {
            dbRating = RatingHelper.GetClosestRating((byte)dbRating);
          }

          var rating = RatingHelper.DownsizeRating(dbRating);
          
          var count = await DbHelpers.GetDbIntAsync(reader, 1);
          // TryAdd returns false for an existing key, and the count is then added to that bucket
          // instead.
          if (!dict.TryAdd(rating, count))
          {
            dict[rating] += count;
          }
        }
        catch(Exception e) { Log.Warning("Error GetRatingStatistics: " + e.Message); }
      }

      return dict;
    }

    /// <summary>
    /// Track, album and artist ratings differ only in the SQL text. The query runs on this
    /// repository through GetRatingStatistics.
    /// </summary>
    public async Task<List<TextItem>> GetTrackRatingsAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.TrackRating(Connection.DatabaseType);
      return ConvertRatingsToResult(await GetRatingStatistics(sql));
    }

    public async Task<List<TextItem>> GetAlbumRatingsAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.AlbumRating(Connection.DatabaseType);
      return ConvertRatingsToResult(await GetRatingStatistics(sql));
    }

    public async Task<List<TextItem>> GetArtistRatingsAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.ArtistRating(Connection.DatabaseType);
      return ConvertRatingsToResult(await GetRatingStatistics(sql));
    }
    
    /// <summary>
    /// The SQL here is not chosen by database type. Unlike the top lists, the year is in column 0
    /// and the count in column 1. Failures are logged with the message and SQL, and the rows read
    /// so far are returned.
    /// </summary>
    public async Task<List<TextItem>> GetGetReleasesByReleaseYearAsync(RepositoryBase rep)
    {
      var res = new List<TextItem>();

      var sql = Repositories.Sql.StatisticsSqlRepository.GetReleasesByReleaseYearSql();

      try
      {
        using var con = GetConnection;
        await using var reader = await rep.ExecuteReaderAsync(sql,con);
        while (await reader.ReadAsync())
        {
          res.Add(new TextItem
          {
            Name = (await DbHelpers.GetDbIntAsync(reader, 0)).ToString(),
            Value = await DbHelpers.GetDbIntAsync(reader, 1)
          });
        }
      }
      catch (Exception e)
      {
        Log.Warning("Error when getting releases by release year. Msg: " + e.Message + ", sql:\n" + sql);
      }

      return res;
    }

    /// <summary>
    /// Same layout as the release-year version: year from column 0, count from column 1, and no
    /// database-type choice for the SQL.
    /// </summary>
    public async Task<List<TextItem>> GetGetReleasesByRecordingYearAsync(RepositoryBase rep)
    {
      var res = new List<TextItem>();

      var sql = Repositories.Sql.StatisticsSqlRepository.GetReleasesByRecordingYearSql();

      try
      {
        using var con = GetConnection;
        await using var reader = await rep.ExecuteReaderAsync(sql,con);
        while (await reader.ReadAsync())
        {
          res.Add(new TextItem
          {
            Name = (await DbHelpers.GetDbIntAsync(reader, 0)).ToString(),
            Value = await DbHelpers.GetDbIntAsync(reader, 1)
          });
        }
      }
      catch (Exception e)
      {
        Log.Warning("Error when getting releases by recording year. Msg: " + e.Message + ", sql:\n" + sql);
      }

      return res;
    }

    /// <summary>
    /// There is no try block, so any database failure propagates. The file type number from column
    /// 1 is kept both as text in Name and as the integer in Tag; the count comes from column 0.
    /// </summary>
    public async Task<List<TextItem>> GetTopFiletypesAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetTopFiletypesSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopIemsSmall)
        };
      var res = new List<TextItem>();

      using var con = GetConnection;
      await using var reader = await rep.ExecuteReaderAsync(sql,con,p);
      while (await reader.ReadAsync())
      {
        var fileType = await DbHelpers.GetDbIntAsync(reader, 1);
        res.Add(new TextItem { Name = fileType.ToString(), Tag = fileType, Value = await DbHelpers.GetDbIntAsync(reader, 0) });
      }

      return res;
    }

    /// <summary>
    /// Returns LookupItems with ForeignId from column 1 and Value (the count) from column 0; no
    /// label names are read here. There is no try block.
    /// </summary>
    public async Task<List<LookupItem>> GetTopLabelsAsync(RepositoryBase rep, int emptyId)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetTopLabelsSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopIemsSmall)
        };
      var res = new List<LookupItem>();

      using var con = GetConnection;
      await using var reader = await rep.ExecuteReaderAsync(sql,con,p);
      while (await reader.ReadAsync())
      {
        res.Add(new LookupItem { ForeignId = await DbHelpers.GetDbIntAsync(reader, 1), Value = await DbHelpers.GetDbIntAsync(reader, 0) });
      }

      return res;
    }

    /// <summary>
    /// SQL generation sits inside the try, so a failure there is logged the same way as a read
    /// failure.
    /// </summary>
    public async Task<List<TextItem>> GetTopReleaseTypesAsync(RepositoryBase rep)
    {
      var res = new List<TextItem>();
      try
      {
        var sql = Repositories.Sql.StatisticsSqlRepository.GetTopReleaseTypesSql(Connection.DatabaseType);
        var p = new List<DatabaseParameter>
          {
            new("@maxv", MaxTopIemsSmall)
          };

        using var con = GetConnection;
        await using var reader = await rep.ExecuteReaderAsync(sql,con,p);
        while (await reader.ReadAsync())
        {
          res.Add(new TextItem { Name = (await DbHelpers.GetDbIntAsync(reader, 1)).ToString(), Value = await DbHelpers.GetDbIntAsync(reader, 0) });
        }
      }
      catch (Exception e)
      {
        Log.Warning("Error when getting top release types. Msg: " + e.Message);
      }

      return res;
    }

    public async Task<List<FileTypeTrendItem>> FileTypeTrendAsync(int fileType, RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetFileTypeTrendSql(Connection.DatabaseType);

      var p = new List<DatabaseParameter>
        {
          new("@itemtype", fileType)
        };
      var res = new List<FileTypeTrendItem>();

      try
      {
        using (var con = GetConnection)
        {
          await using var reader = await rep.ExecuteReaderAsync(sql,con,p);
          while (await reader.ReadAsync())
          {
            if (Connection.DatabaseType == DatabaseTypes.Firebird)
            {
              res.Add(new FileTypeTrendItem
              {
                AddedDate = DbHelpers.GetDbDateTime(reader, 1),
                Count = await DbHelpers.GetDbIntAsync(reader, 0)
              });
            }
            else
            {
              DateTime addedDate;
              if (Connection.DatabaseType != DatabaseTypes.PostgreSQL)
              {
                addedDate = DateTime.Parse(await DbHelpers.GetDbStringAsync(reader, 1));
              }
              else
              {
                addedDate = DbHelpers.GetDbDateTime(reader, 1);
              }

              res.Add(new FileTypeTrendItem
              {
                AddedDate = addedDate.Date,
                Count = await DbHelpers.GetDbIntAsync(reader, 0)
              });
            }
          }
        }

        // Keeps a running total in the order rows were read: counts 3, 2, 5 become 3, 5, 10.
        // Sorting comes afterwards, so the totals rise with date only when the SQL already returns
        // rows in date order.
        if (res.Count >= 2)
        {
          for (var i = 1; i < res.Count; i++)
            res[i].Count += res[i - 1].Count;
        }

        // A single point is repeated one day later with the same count, giving a flat two-point
        // series.
        if (res.Count == 1)
        {
          res.Add(new FileTypeTrendItem { AddedDate = res[0].AddedDate.AddDays(1), Count = res[0].Count });
        }

        return res.OrderBy(x => x.AddedDate).ToList();
      }
      catch
      {
        return new List<FileTypeTrendItem>();
      }
    }

    /// <summary>
    /// Produces one entry per calendar day, from the first returned date through today. Days with
    /// no row keep the default Count. Rows are keyed by date, so two rows with the same date make
    /// Add throw. That exception is logged with the stack trace and SQL, and because res is filled
    /// only after reading, an empty list is returned. The user id comes from the argument, not from
    /// HeliumGlobal.
    /// </summary>
    public async Task<List<FileTypeTrendItem>> PlayTrendAsync(int userId, RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetPlayTrendSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
      {
        new("@userid", userId)
      };
      var res = new List<FileTypeTrendItem>();
      
      try
      {
        var dict = new Dictionary<DateTime, FileTypeTrendItem>();
        using (var con = GetConnection)
        {
          await using var reader = await rep.ExecuteReaderAsync(sql, con, p);
          while (await reader.ReadAsync())
          {
            var count = 0;
            DateTime time;
            // PostgreSQL values are used as returned, while text dates from other databases are
            // parsed in the current culture and cut to midnight. Only keys at midnight match the
            // daily lookups below.
            if (Connection.DatabaseType is DatabaseTypes.PostgreSQL)
            {
              time = DbHelpers.GetDbDateTime(reader, 1);
            }
            else
            {
              time = DateTime.Parse(await DbHelpers.GetDbStringAsync(reader, 1)).Date;
            }
            count = await DbHelpers.GetDbIntAsync(reader, 0);
            dict.Add(time, new FileTypeTrendItem { AddedDate = time, Count = count });
          }
        }

        if (dict.Count == 0)
        {
          return res;
        }
        // The series starts at the first key the dictionary enumerates, so the SQL's row order
        // decides where it begins.
        var firstDate = dict.Keys.First();
        firstDate = firstDate.Date;
        // Example: if the first key is two days before today, three entries are added. A first
        // date later than today yields no entries.
        for (var date = firstDate.Date; date <= DateTime.Now.Date; date = date.AddDays(1))
        {
          if (dict.TryGetValue(date, out var value))
          {
            res.Add(new FileTypeTrendItem { AddedDate = date, Count = value.Count });
          } 
          else
          {
            res.Add(new FileTypeTrendItem { AddedDate = date });
          }
        }
      }
      catch (Exception e)
      {
        Log.Error($"PlayTrend: {e.Message}, st:{e.StackTrace}, sql:{sql}");
      }
      
      return res;
    }

    /// <summary>
    /// Uses the same cumulative shaping as FileTypeTrendAsync, but for all items, without a filter
    /// and without the single-point padding. There is no try, so parse or database failures reach
    /// the caller. Firebird and PostgreSQL dates keep their time part, while text dates from other
    /// databases are cut to midnight.
    /// </summary>
    public async Task<List<FileTypeTrendItem>> AddedTrendAsync(RepositoryBase rep)
    {
      var res = new List<FileTypeTrendItem>();
      var sql = Repositories.Sql.StatisticsSqlRepository.GetAddedTrendSql(Connection.DatabaseType);

      using (var con = GetConnection)
      {
        await using var reader = await rep.ExecuteReaderAsync(sql,con);
        while (await reader.ReadAsync())
        {
          switch (Connection.DatabaseType)
          {
            case DatabaseTypes.Firebird:
            case DatabaseTypes.PostgreSQL:
              res.Add(new FileTypeTrendItem
              {
                AddedDate = DbHelpers.GetDbDateTime(reader, 1),
                Count = await DbHelpers.GetDbIntAsync(reader, 0)
              });
              break;
            default:
              var dt = DateTime.Parse(await DbHelpers.GetDbStringAsync(reader, 1));
              res.Add(new FileTypeTrendItem
              {
                AddedDate = dt.Date,
                Count = await DbHelpers.GetDbIntAsync(reader, 0)
              });
              break;
          }
        }

        if (res.Count >= 2)
        {
          for (var i = 1; i < res.Count; i++)
            res[i].Count += res[i - 1].Count;
        }

        return res.OrderBy(x => x.AddedDate).ToList();
      }
    }

    /// <summary>
    /// Returns two parallel lists for the active user's plays in the window from date to one day
    /// later: track ids from column 0 and timestamps from column 1. date is used as given, so a
    /// time-of-day part shifts the window. A null rep falls back to this repository.
    /// </summary>
    public async Task<(List<int> trackIds, List<DateTime> timePoints)> GetTrackIdsForDayAsync(DateTime date,RepositoryBase? rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetTracksForDay(Connection.DatabaseType);
      var startDate = date;
      var endDate = date.AddDays(1);

      var res = new List<int>();
      rep ??= this;
      var timePoints = new List<DateTime>();

      var p = new List<DatabaseParameter>
      {
        new("@startd", startDate),
        new("@endd", endDate),
        new("@userid", HeliumGlobal.Instance.ActiveUserId)
      };

      using (var con = GetConnection)
      {
        await using var reader = await rep.ExecuteReaderAsync(sql, con, p);
        while (await reader.ReadAsync())
        {
          try
          {
            res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
            timePoints.Add(DbHelpers.GetDbDateTime(reader, 1));
          }
          catch
          {
            // On any row failure, both halves come back empty together, so ids and times never get
            // out of step.
            timePoints.Clear();

            return (new List<int>(), timePoints);
          }
        }
      }

      return (res, timePoints);
    }

    /// <summary>
    /// Builds a query from a select expression and an optional filter. The combined text goes to
    /// FromGenerator, which returns the FROM clause. The result is expr, then FROM, then WHERE when
    /// a filter exists, each on its own line. The combined text is first stored in
    /// HeliumGlobal.Instance.ActiveSql, which is global state. On failure it logs and returns an
    /// empty string, which callers treat as a signal to skip that statistic.
    /// </summary>
    private string GetGenericSql(string expr, string where)
    {
      var fullExpr = expr + " " + where + " ";
      HeliumGlobal.Instance.ActiveSql = fullExpr;
      
      try
      {
        var fromExpr = FromGenerator.GenerateFromExpression(fullExpr, "");

        var sb = new StringBuilder();
        sb.AppendLine(expr);

        sb.AppendLine("FROM " + fromExpr);

        var whereExpr = string.Empty;
        // Padding and then trimming leaves just the filter text, and a whitespace-only filter ends
        // up empty and adds no WHERE.
        if (!string.IsNullOrEmpty(where))
        {
          whereExpr = " " + where + " ";
        }

        whereExpr = whereExpr.Trim();

        if (!string.IsNullOrEmpty(whereExpr))
        {
          sb.AppendLine("WHERE " + whereExpr);
        }

        return sb.ToString();
      }
      catch (Exception ex)
      {
        Log.Warning("Error in getGenericSql. ex: " + ex.Message);

        return string.Empty;
      }
    }

    /// <summary>
    /// Runs up to six queries in sequence, each on its own connection. Tracks and Playtime take
    /// column 0 of the last row read, while Albums, Labels and Genres count rows, so those SQL
    /// texts must return one row per item. Albums are filtered on a non-empty album name through
    /// GetGenericSql's WHERE. Database errors are not caught and abort the whole call.
    /// </summary>
    public async Task<LibraryStatistics> LibraryStatisticsAsync(RepositoryBase rep)
    {
      var res = new LibraryStatistics();
      var sql = GetGenericSql(Repositories.Sql.StatisticsSqlRepository.GetTracksInDatabase(Connection.DatabaseType), string.Empty);

      if (!string.IsNullOrEmpty(sql))
      {
        using (var con = GetConnection)
        {
          await using var reader = await rep.ExecuteReaderAsync(sql,con);
          while (await reader.ReadAsync())
          {
            res.Tracks = await DbHelpers.GetDbIntAsync(reader, 0);
          }
        }
      }

      // Each counted field is reset to zero first, so it stays zero when its SQL could not be
      // generated.
      res.Albums = 0;
      sql = GetGenericSql(Repositories.Sql.StatisticsSqlRepository.GetAlbumsInDatabase(Connection.DatabaseType), "tblAlbums.albumname <> ''");
      if (!string.IsNullOrEmpty(sql))
      {
        using (var con = GetConnection)
        {
          await using var reader = await rep.ExecuteReaderAsync(sql,con);
          while (await reader.ReadAsync())
          {
            res.Albums++;
          }
        }
      }

      // Artists bypass GetGenericSql and run on this repository rather than rep, so no generated
      // FROM clause is added.
      res.Artists = await InternalArtistsInDatabase();

      res.Labels = 0;
      sql = GetGenericSql(Repositories.Sql.StatisticsSqlRepository.GetLabelsInDatabase(Connection.DatabaseType), string.Empty);
      if (!string.IsNullOrEmpty(sql))
      {
        using (var con = GetConnection)
        {
          await using var reader = await rep.ExecuteReaderAsync(sql,con);
          while (await reader.ReadAsync())
          {
            res.Labels++;
          }
        }
      }

      res.Genres = 0;
      sql = GetGenericSql(Repositories.Sql.StatisticsSqlRepository.GetGenresInDatabase(Connection.DatabaseType), string.Empty);
      if (!string.IsNullOrEmpty(sql))
      {
        using (var con = GetConnection)
        {
          await using var reader = await rep.ExecuteReaderAsync(sql,con);
          while (await reader.ReadAsync())
          {
            res.Genres++;
          }
        }
      }

      sql = GetGenericSql(Repositories.Sql.StatisticsSqlRepository.GetTotalLength(Connection.DatabaseType), string.Empty);

      if (!string.IsNullOrEmpty(sql))
      {
        using (var con = GetConnection)
        {
          await using var reader = await rep.ExecuteReaderAsync(sql,con);
          while (await reader.ReadAsync())
          {
            res.Playtime = await DbHelpers.GetDbIntAsync(reader, 0);
          }
        }
      }

      return res;
    }

    /// <summary>
    /// Counts rows of the artists query. The empty-string check applies only to the SQL text
    /// returned by StatisticsSqlRepository.
    /// </summary>
    private async Task<int> InternalArtistsInDatabase()
    {
      var res = 0;
      var sql = Repositories.Sql.StatisticsSqlRepository.GetArtistsInDatabase(Connection.DatabaseType);

      if (!string.IsNullOrEmpty(sql))
      {
        using (var con = GetConnection)
        {
          await using var reader = await ExecuteReaderAsync(sql,con);
          while (await reader.ReadAsync())
          {
            res++;
          }
        }
      }

      return res;
    }

    /// <summary>
    /// Steps back to the most recent startOfWeek at midnight. For Wednesday with Monday as the
    /// start, diff is 3 - 1 = 2, giving Monday. For Sunday with Monday as the start, diff is -1,
    /// which becomes 6, giving the previous Monday.
    /// </summary>
    private static DateTime StartOfWeek(DateTime dt, DayOfWeek startOfWeek)
    {
      var diff = (int)dt.DayOfWeek - (int)startOfWeek;
      if (diff < 0)
      {
        diff += 7;
      }

      return dt.AddDays(-1 * diff).Date;
    }

    public async Task<PlayingStatistics> PlayingStatisticsAsync(RepositoryBase rep)
    {
      try
      {
        var startDate = DateTime.Now.Date;
        var endDate = startDate.AddDays(1);

        var res = new PlayingStatistics
        {
          PlayedToday = await InternalGetPlayedDateRange(startDate, endDate)
        };

        var weekStart = Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        startDate = StartOfWeek(DateTime.Now, weekStart);
        endDate = startDate.AddDays(7);

        res.PlayedThisWeek = await InternalGetPlayedDateRange(startDate, endDate);

        var year = DateTime.Now.Year;
        var month = DateTime.Now.Month;
        startDate = new DateTime(year, month, 1);
        // The end is the month's first day plus its day count plus one more day. For a 31-day
        // month, that lands on the second day of the following month.
        endDate = startDate.AddDays(DateTime.DaysInMonth(year, month)).AddDays(1);

        res.PlayedThisMonth = await InternalGetPlayedDateRange(startDate, endDate);

        startDate = new DateTime(year, 1, 1);
        endDate = startDate.AddYears(1);
        res.PlayedThisYear = await InternalGetPlayedDateRange(startDate, endDate);

        res.PlayedOverall = await InternalGetPlayedTotal();

        return res;
      }
      catch
      {
        return new PlayingStatistics();
      }
    }

    /// <summary>
    /// Scalar query for the active user's all-time play count, run on this repository.
    /// </summary>
    private async Task<int> InternalGetPlayedTotal()
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetPlayedTotal(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
      {
        new("@userid", HeliumGlobal.Instance.ActiveUserId)
      };

      return await ExecuteScalarAsIntAsync(sql, p);
    }

    /// <summary>
    /// Takes column 0 of the last row, or 0 when there are no rows. A failed read on a row is
    /// ignored and keeps the previous value.
    /// </summary>
    private async Task<int> InternalGetPlayedDateRange(DateTime startDateTime, DateTime endDateTime)
    {
      string sql = Repositories.Sql.StatisticsSqlRepository.GetPlayedDateRange(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@startd", startDateTime),
          new("@endd", endDateTime),
          new("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

      var res = 0;

      using (var con = GetConnection)
      {
        await using var reader = await ExecuteReaderAsync(sql,con,p);
        while (await reader.ReadAsync())
        {
          try
          {
            res = await DbHelpers.GetDbIntAsync(reader, 0);
          }
          catch
          {
            // ignored
          }
        }
      }

      return res;
    }

    /// <summary>
    /// Same shape as InternalGetPlayedTotal, but with its own SQL text; it runs on this repository.
    /// </summary>
    public async Task<int> TotalPlaysForUserAsync(RepositoryBase rep)
    {
      string sql = Repositories.Sql.StatisticsSqlRepository.GetPlayedTotalUser(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
      {
        new("@userid", HeliumGlobal.Instance.ActiveUserId)
      };
      return await ExecuteScalarAsIntAsync(sql,p);
    }

    /// <summary>
    /// Synchronous properties: every read runs a database query and blocks the calling thread.
    /// </summary>
    public int TotalGenres => ExecuteScalar<int>(Repositories.Sql.StatisticsSqlRepository.GetTotalGenres(Connection.DatabaseType));

    public int TotalArtists => ExecuteScalar<int>(Repositories.Sql.StatisticsSqlRepository.GetTotalArtists(Connection.DatabaseType));

    /// <summary>
    /// Counts the rows of the years query synchronously, running the query again on every access.
    /// </summary>
    public int TotalYears
    {
      get
      {
        var res = 0;
        string sql = Repositories.Sql.StatisticsSqlRepository.GetTotalYears(Connection.DatabaseType);

        using var con = GetConnection;
        using var reader = ExecuteReader(sql,con);
        while (reader.Read())
        {
          res++;
        }

        return res;
      }
    }

    /// <summary>
    /// Any failure returns 0, which cannot be told apart from an empty library.
    /// </summary>
    public async Task<int> TotalTracksAsync()
    {
      try
      {
        return await ExecuteScalarAsync<int>(Sql.StatisticsSqlRepository.GetTotalTracks(Connection.DatabaseType));
      }
      catch
      {
        return 0;
      }
    }

    /// <summary>
    /// Returns column 0 of the first row, or null when the query returns no rows. The loop exits on
    /// its first pass.
    /// </summary>
    public DateTime? MinimumPlayedDate(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetMinPlayedDate(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@userid", HeliumGlobal.Instance.ActiveUserId)
        };
      DateTime? res = null;
      using var con = GetConnection;
      using var reader = ExecuteReader(sql,con,p);
      while (reader.Read())
      {
        return DbHelpers.GetDbDateTime(reader, 0);
      }

      return res;
    }

    public async Task<List<TopGenreStatisticsItem>> TopGenreStatisticsItemsAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetTopGenreStatisticsItemsSql(Connection.DatabaseType);

      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopItemsLarge)
        };

      var res = new List<TopGenreStatisticsItem>();

      try
      {
        using var con = GetConnection;
        await using var reader = await ExecuteReaderAsync(sql,con,p);
        while (await reader.ReadAsync())
        {
          res.Add(new TopGenreStatisticsItem
          {
            Count = await DbHelpers.GetDbIntAsync(reader, 0),
            Genre = await DbHelpers.GetDbStringAsync(reader, 1)
          });
        }
      }
      catch (Exception e)
      {
        Log.Error("TopGenreStatisticsItems: " + e.Message);
      }

      return res;
    }

    /// <summary>
    /// Column 2 supplies ArtistId alongside the name in column 1 and the count in column 0.
    /// </summary>
    public async Task<List<TopArtistsStatisticsItem>> TopArtistsStatisticsItemsAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetTopArtistsStatisticsItemsSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopItemsLarge)
        };

      var res = new List<TopArtistsStatisticsItem>();

      using var con = GetConnection;
      await using var reader = await ExecuteReaderAsync(sql,con,p);
      while (await reader.ReadAsync())
      {
        res.Add(new TopArtistsStatisticsItem
        {
          Count = await DbHelpers.GetDbIntAsync(reader, 0),
          Artist = await DbHelpers.GetDbStringAsync(reader, 1),
          ArtistId = await DbHelpers.GetDbIntAsync(reader, 2)
        });
      }

      return res;
    }

    /// <summary>
    /// The year from column 1 stays an integer here, unlike the text Name in the short year lists.
    /// </summary>
    public async Task<List<TopYearStatisticsItem>> TopYearStatisticsItemAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetTopYearStatisticsItemSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopItemsLarge)
        };

      var res = new List<TopYearStatisticsItem>();

      using var con = GetConnection;
      await using var reader = await ExecuteReaderAsync(sql,con,p);
      while (await reader.ReadAsync())
      {
        res.Add(new TopYearStatisticsItem
        {
          Count = await DbHelpers.GetDbIntAsync(reader, 0),
          Year = await DbHelpers.GetDbIntAsync(reader, 1)
        });
      }

      return res;
    }

    public async Task<List<TopLabelStatisticsItem>> TopLabelStatisticsItemAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetTopLabelStatisticsItemSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopItemsLarge)
        };

      var res = new List<TopLabelStatisticsItem>();

      using var con = GetConnection;
      await using var reader = await ExecuteReaderAsync(sql,con,p);
      while (await reader.ReadAsync())
      {
        res.Add(new TopLabelStatisticsItem
        {
          Count = await DbHelpers.GetDbIntAsync(reader, 0), Label = await DbHelpers.GetDbStringAsync(reader, 1)
        });
      }

      return res;
    }

    /// <summary>
    /// Like GetTopCountriesAsync, the name comes from column 2 and column 1 is not read.
    /// </summary>
    public async Task<List<TopCountryStatisticsItem>> TopCountryStatisticsItemAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetTopCountryStatisticsItemSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@maxv", MaxTopItemsLarge)
        };

      var res = new List<TopCountryStatisticsItem>();

      using var con = GetConnection;
      await using var reader = await ExecuteReaderAsync(sql,con,p);
      while (await reader.ReadAsync())
      {
        res.Add(new TopCountryStatisticsItem
        {
          Count = await DbHelpers.GetDbIntAsync(reader, 0), Country = await DbHelpers.GetDbStringAsync(reader, 2)
        });
      }

      return res;
    }

    public async Task<List<TopGenreStatisticsItem>> MostPlayedGenreStatisticsItemsAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetMostPlayedGenreStatisticsItemsSql(Connection.DatabaseType);

      var p = new List<DatabaseParameter>
        {
          new("@userid", HeliumGlobal.Instance.ActiveUserId),
          new("@maxv", MaxTopItemsLarge)
        };

      var res = new List<TopGenreStatisticsItem>();

      using var con = GetConnection;
      await using var reader = await ExecuteReaderAsync(sql,con,p);
      while (await reader.ReadAsync())
      {
        res.Add(new TopGenreStatisticsItem
        {
          Count = await DbHelpers.GetDbIntAsync(reader, 0),
          Genre = await DbHelpers.GetDbStringAsync(reader, 1)
        });
      }

      return res;
    }

    public async Task<List<TopArtistsStatisticsItem>> MostPlayedArtistsStatisticsItemsAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetMostPlayedArtistsStatisticsItemsSql(Connection.DatabaseType);

      var p = new List<DatabaseParameter>
        {
          new("@userid", HeliumGlobal.Instance.ActiveUserId),
          new("@maxv", MaxTopItemsLarge)
        };

      var res = new List<TopArtistsStatisticsItem>();

      using var con = GetConnection;
      await using var reader = await ExecuteReaderAsync(sql,con,p);
      while (await reader.ReadAsync())
      {
        res.Add(new TopArtistsStatisticsItem
        {
          Count = await DbHelpers.GetDbIntAsync(reader, 0),
          Artist = await DbHelpers.GetDbStringAsync(reader, 1),
          ArtistId = await DbHelpers.GetDbIntAsync(reader, 2)
        });
      }

      return res;
    }

    public async Task<List<TopYearStatisticsItem>> MostPlayedYearStatisticsItemsAsync(RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.GetMostPlayedYearStatisticsItemsSql(Connection.DatabaseType);
      var p = new List<DatabaseParameter>
        {
          new("@userid", HeliumGlobal.Instance.ActiveUserId),
          new("@maxv", MaxTopItemsLarge)
        };

      var res = new List<TopYearStatisticsItem>();

      using var con = GetConnection;
      await using var reader = await ExecuteReaderAsync(sql,con,p);
      while (await reader.ReadAsync())
      {
        res.Add(new TopYearStatisticsItem
        {
          Count = await DbHelpers.GetDbIntAsync(reader, 0),
          Year = await DbHelpers.GetDbIntAsync(reader, 1)
        });
      }

      return res;
    }

    /// <summary>
    /// Counts plays in single-day windows that start at fixed offsets before now: one and two
    /// weeks; one, three, six and nine months; then each of the past 30 years. One parameter list
    /// is reused, with its start and end overwritten before each scalar call, so the calls must
    /// stay sequential. Week and month entries are always added, even with zero plays, while a year
    /// is added only when its count is above zero.
    /// </summary>
    public async Task<List<PlayedTimeAgoItem>> PlayedHistoryItemsAsync(Func<string, string> getTranslationString, RepositoryBase rep)
    {
      var sql = Repositories.Sql.StatisticsSqlRepository.PlayedHistoryItems(Connection.DatabaseType);
      var dbParams = new List<DatabaseParameter>
        {
          new("@startd", DateTime.Now), new("@endd", DateTime.Now),
          new("@userid", HeliumGlobal.Instance.ActiveUserId)
        };
      var res = new List<PlayedTimeAgoItem>();
      
      // Windows start at the current time of day, not midnight, so each one covers the 24 hours
      // from now minus the offset.
      var dateStart = DateTime.Now.AddDays(-7);
      dbParams[0].Value = dateStart;
      dbParams[1].Value = dateStart.AddDays(1);

      res.Add(new PlayedTimeAgoItem { Count = await rep.ExecuteScalarAsIntAsync(sql,dbParams), 
        Title = getTranslationString("Stat_OneWeekAgo"), Date = dateStart });

      dateStart = DateTime.Now.AddDays(-14);
      dbParams[0].Value = dateStart;
      dbParams[1].Value = dateStart.AddDays(1);

      // Titles come from getTranslationString. The X variants receive the number through
      // string.Format, so their translated text needs a {0} slot.
      res.Add(new PlayedTimeAgoItem { Count = await rep.ExecuteScalarAsIntAsync(sql, dbParams), 
        Title = string.Format(getTranslationString("Stat_XWeeksAgo"), 2), Date = dateStart });

      dateStart = DateTime.Now.AddMonths(-1);
      dbParams[0].Value = dateStart;
      dbParams[1].Value = dateStart.AddDays(1);

      res.Add(new PlayedTimeAgoItem { Count = await rep.ExecuteScalarAsIntAsync(sql, dbParams), 
        Title = getTranslationString("Stat_OneMonthAgo"), Date = dateStart });

      dateStart = DateTime.Now.AddMonths(-3);
      dbParams[0].Value = dateStart;
      dbParams[1].Value = dateStart.AddDays(1);

      res.Add(new PlayedTimeAgoItem { Count = await rep.ExecuteScalarAsIntAsync(sql, dbParams), 
        Title = string.Format(getTranslationString("Stat_XMonthsAgo"), 3), Date = dateStart });

      dateStart = DateTime.Now.AddMonths(-6);
      dbParams[0].Value = dateStart;
      dbParams[1].Value = dateStart.AddDays(1);

      res.Add(new PlayedTimeAgoItem { Count = await rep.ExecuteScalarAsIntAsync(sql, dbParams), 
        Title = string.Format(getTranslationString("Stat_XMonthsAgo"), 6), Date = dateStart });

      dateStart = DateTime.Now.AddMonths(-9);
      dbParams[0].Value = dateStart;
      dbParams[1].Value = dateStart.AddDays(1);

      res.Add(new PlayedTimeAgoItem { Count = await rep.ExecuteScalarAsIntAsync(sql, dbParams),
        Title = string.Format(getTranslationString("Stat_XMonthsAgo"), 9), Date = dateStart });

      for (var i = 1; i <= 30; i++)
      {
        // Example: i = 2 covers the 24 hours starting two years before now, titled with
        // Stat_XYearsAgo and 2.
        dateStart = DateTime.Now.AddYears(-i);
        dbParams[0].Value = dateStart;
        dbParams[1].Value = dateStart.AddDays(1);

        // The year's count is queried twice: once to test it and once for the stored value.
        if (await rep.ExecuteScalarAsIntAsync(sql, dbParams) > 0)
        {
          res.Add(new PlayedTimeAgoItem
          {
            Count = await rep.ExecuteScalarAsIntAsync(sql, dbParams), Title = i == 1
              ? getTranslationString("Stat_OneYearAgo")
              : string.Format(getTranslationString("Stat_XYearsAgo"), i),
            Date = dateStart
          });
        }
      }

      return res;
    }

    /// <summary>
    /// Reads album play counts for the chart's window and keeps the first MaxTopItemsLarge rows in
    /// the SQL's order. It then assigns Rank, Order and a display Width to each row. Ties are
    /// detected only between neighbouring rows, so rows must arrive sorted by count, highest first,
    /// for ranks to follow counts. Errors are logged with the SQL, and the list as built so far is
    /// returned.
    /// </summary>
    public async Task<List<AlbumChartItem>> GetAlbumCharts(ChartTypes chartTypes, DateTime dateTime)
    {
      var res = new List<AlbumChartItem>();

      (var startDate, var endDate) = InternalGetDatesForAlbumChart(chartTypes, dateTime);
      var dbParams = new List<DatabaseParameter>
        {
          new("@userid", HeliumGlobal.Instance.ActiveUserId),
          new("@startd", startDate),
          new("@endd", endDate)
        };
      var sql = Sql.StatisticsSqlRepository.GetAlbumChartSql();
      try
      {
        using (var con = GetConnection)
        {
          await using var reader = await ExecuteReaderAsync(sql, con, dbParams);
          while (await reader.ReadAsync())
          {
            res.Add(new AlbumChartItem
            {
              Count = await DbHelpers.GetDbIntAsync(reader, 0),
              Name = await DbHelpers.GetDbStringAsync(reader, 1),
              Id = await DbHelpers.GetDbIntAsync(reader, 2)
            });
          }
        }

        // Capping happens after reading, so the SQL may return more rows than are kept.
        res = res.Take(MaxTopItemsLarge).ToList();

        if (res.Count == 0)
        {
          return new List<AlbumChartItem>();
        }

        // Competition ranking: counts 10, 10, 7 give ranks 1, 1, 3 and Order 1, 2, 3. rankCount
        // starts at -1, so the first row always opens a new rank.
        var rankCount = -1;
        var rank = 1;
        // maxVal is the largest kept count. If it is 0, every width is 0/0.0, which is NaN; NaN
        // fails the < 32 test and stays NaN.
        var maxVal = res.Max(x => x.Count);
        for (var i = 0; i < res.Count; i++)
        {
          var x = res[i];
          if (x.Count != rankCount)
          {
            rank = i + 1;
            x.Rank = rank;
            rankCount = x.Count;
          }
          else
          {
            x.Rank = rank;
          }

          x.Order = i + 1;
          // Width scales linearly to 256 for the top count, with a floor of 32. A count of 5
          // against a max of 10 gives 128, and a count of 1 gives 25.6, which is raised to 32.
          var width = x.Count / (double)maxVal;
          width *= 256;
          if (width < 32)
          {
            width = 32;
          }

          x.Width = width;
        }
      }
      catch (Exception e)
      {
        var d = new Dictionary<string, string> { { "sql", sql } };
        Log.Error("Error when getting album charts.", e, d);
      }

      return res;
    }

    /// <summary>
    /// Returns the query window for an album chart type. Rolling types end now and start three
    /// months, six months or a year earlier. Overall uses fixed outer bounds. Daily, Weekly,
    /// Monthly and Yearly are anchored on dateTime. Any other type, including artist or track
    /// types, leaves both values at the moment of the call.
    /// </summary>
    private static (DateTime firstDate, DateTime secondDate) InternalGetDatesForAlbumChart(ChartTypes chartTypes,
      DateTime dateTime)
    {
      var startDate = DateTime.Now;
      var endDate = DateTime.Now;
      switch (chartTypes)
      {
        case ChartTypes.AlbumRollingThreeMonths:
          startDate = startDate.AddMonths(-3);
          break;
        case ChartTypes.AlbumRollingSixMonths:
          startDate = startDate.AddMonths(-6);
          break;
        case ChartTypes.AlbumRollingYearly:
          startDate = startDate.AddYears(-1);
          break;
        case ChartTypes.AlbumOverall:
          startDate = new DateTime(1753, 1, 1);
          endDate = new DateTime(9999, 12, 31);
          break;
        case ChartTypes.AlbumDaily:
          // Daily keeps dateTime's time part, so the window is the 24 hours from that instant
          // rather than the calendar day.
          startDate = dateTime;
          endDate = startDate.AddDays(1);
          break;
        case ChartTypes.AlbumWeekly:
          // The week runs seven days from the date returned by FirstDateInWeek.
          startDate = dateTime.FirstDateInWeek();
          endDate = startDate.AddDays(7);
          break;
        case ChartTypes.AlbumMonthly:
          // Monthly and Yearly drop the time part and span exactly one calendar month or year via
          // AddMonths and AddYears.
          startDate = new DateTime(dateTime.Year, dateTime.Month, 1);
          endDate = startDate.AddMonths(1);
          break;
        case ChartTypes.AlbumYearly:
          startDate = new DateTime(dateTime.Year, 1, 1);
          endDate = startDate.AddYears(1);
          break;
      }

      return (startDate, endDate);
    }

    /// <summary>
    /// Uses the same capping, ranking and width rules as GetAlbumCharts. Rows carry only a count
    /// and a name, with no id.
    /// </summary>
    public async Task<List<ArtistChartItem>> GetArtistCharts(ChartTypes chartTypes, DateTime dateTime)
    {

      var res = new List<ArtistChartItem>();

      (var startDate, var endDate) = InternalGetDatesForArtistChart(chartTypes, dateTime);
      var dbParams = new List<DatabaseParameter>
        {
          new("@userid", HeliumGlobal.Instance.ActiveUserId),
          new("@startd", startDate),
          new("@endd", endDate)
        };
      var sql = Repositories.Sql.StatisticsSqlRepository.GetArtistChartSql();
      try
      {
        using (var con = GetConnection)
        {
          await using var reader = await ExecuteReaderAsync(sql, con, dbParams);
          while (await reader.ReadAsync())
          {
            res.Add(new ArtistChartItem
            {
              Count = await DbHelpers.GetDbIntAsync(reader, 0),
              Name = await DbHelpers.GetDbStringAsync(reader, 1)
            });
          }
        }

        res = res.Take(MaxTopItemsLarge).ToList();

        if (res.Count == 0)
        {
          return new List<ArtistChartItem>();
        }

        var rankCount = -1;
        var rank = 1;
        var maxVal = res.Max(x => x.Count);
        for (var i = 0; i < res.Count; i++)
        {
          var x = res[i];
          if (x.Count != rankCount)
          {
            rank = i + 1;
            x.Rank = rank;
            rankCount = x.Count;
          }
          else
          {
            x.Rank = rank;
          }

          x.Order = i + 1;
          var width = x.Count / (double)maxVal;
          width *= 256;
          if (width < 32)
          {
            width = 32;
          }

          x.Width = width;
        }
      }
      catch (Exception e)
      {
        var d = new Dictionary<string, string> { { "sql", sql } };
        Log.Error("Error when getting artist charts.", e, d);
      }

      return res;
    }

    /// <summary>
    /// Same windows as the album version, keyed on the artist chart types. All three
    /// GetArtistTotals helpers also use it.
    /// </summary>
    private static (DateTime firstDate, DateTime secondDate) InternalGetDatesForArtistChart(ChartTypes chartTypes,
      DateTime dateTime)
    {
      var startDate = DateTime.Now;
      var endDate = DateTime.Now;
      switch (chartTypes)
      {
        case ChartTypes.ArtistRollingThreeMonths:
          startDate = startDate.AddMonths(-3);
          break;
        case ChartTypes.ArtistRollingSixMonths:
          startDate = startDate.AddMonths(-6);
          break;
        case ChartTypes.ArtistRollingYearly:
          startDate = startDate.AddYears(-1);
          break;
        case ChartTypes.ArtistOverall:
          startDate = new DateTime(1753, 1, 1);
          endDate = new DateTime(9999, 12, 31);
          break;
        case ChartTypes.ArtistDaily:
          startDate = dateTime;
          endDate = startDate.AddDays(1);
          break;
        case ChartTypes.ArtistWeekly:
          startDate = dateTime.FirstDateInWeek();
          endDate = startDate.AddDays(7);
          break;
        case ChartTypes.ArtistMonthly:
          startDate = new DateTime(dateTime.Year, dateTime.Month, 1);
          endDate = startDate.AddMonths(1);
          break;
        case ChartTypes.ArtistYearly:
          startDate = new DateTime(dateTime.Year, 1, 1);
          endDate = startDate.AddYears(1);
          break;
      }

      return (startDate, endDate);
    }

    /// <summary>
    /// Uses the same ranking and width shaping as GetAlbumCharts; the cap is applied only above
    /// MaxTopItemsLarge, which has the same effect. Id comes from column 5. Title is built by
    /// TalrofenHelpers.TitleString from columns 2, 4 and 3 in that argument order, with false as
    /// the last argument. Failures are logged at warning level with the SQL.
    /// </summary>
    public async Task<List<TrackChartItem>> GetTrackCharts(ChartTypes chartTypes, DateTime dateTime)
    {
      var res = new List<TrackChartItem>();

      (var startDate, var endDate) = InternalGetDatesForTrackChart(chartTypes, dateTime);
      var dbParams = new List<DatabaseParameter>
        {
          new("@userid", HeliumGlobal.Instance.ActiveUserId),
          new("@startd", startDate),
          new("@endd", endDate)
        };
      var sql = Sql.StatisticsSqlRepository.GetTrackChartSql();
      try
      {
        using (var con = GetConnection)
        {
          await using var reader = await ExecuteReaderAsync(sql, con, dbParams);
          while (await reader.ReadAsync())
          {
            res.Add(new TrackChartItem
            {
              Count = await DbHelpers.GetDbIntAsync(reader, 0),
              Artist = await DbHelpers.GetDbStringAsync(reader, 1),
              Id = await DbHelpers.GetDbIntAsync(reader, 5),
              Title = TalrofenHelpers.TitleString(await DbHelpers.GetDbStringAsync(reader, 2),
                await DbHelpers.GetDbStringAsync(reader, 4),
                await DbHelpers.GetDbStringAsync(reader, 3), false)
            });
          }
        }

        // The empty check runs before maxVal is taken, since Max on an empty list throws.
        if (res.Count == 0)
        {
          return new List<TrackChartItem>();
        }

        if (res.Count > MaxTopItemsLarge)
        {
          res = res.Take(MaxTopItemsLarge).ToList();
        }

        var rankCount = -1;
        var rank = 1;
        var maxVal = res.Max(x => x.Count);
        for (var i = 0; i < res.Count; i++)
        {
          var x = res[i];
          if (x.Count != rankCount)
          {
            rank = i + 1;
            x.Rank = rank;
            rankCount = x.Count;
          }
          else
          {
            x.Rank = rank;
          }

          x.Order = i + 1;
          var width = x.Count / (double)maxVal;
          width *= 256;
          if (width < 32)
          {
            width = 32;
          }

          x.Width = width;
        }
      }
      catch (Exception e)
      {
        Log.Warning("Error when getting track charts. " + sql + "\n" + e.Message);
      }

      return res;
    }

    /// <summary>
    /// Track counterpart of the album and artist window helpers, with the same per-type rules.
    /// </summary>
    private static (DateTime firstDate, DateTime secondDate) InternalGetDatesForTrackChart(ChartTypes chartTypes,
      DateTime dateTime)
    {
      var startDate = DateTime.Now;
      var endDate = DateTime.Now;
      switch (chartTypes)
      {
        case ChartTypes.TrackRollingThreeMonths:
          startDate = startDate.AddMonths(-3);
          break;
        case ChartTypes.TrackRollingSixMonths:
          startDate = startDate.AddMonths(-6);
          break;
        case ChartTypes.TrackRollingYearly:
          startDate = startDate.AddYears(-1);
          break;
        case ChartTypes.TrackOverall:
          startDate = new DateTime(1753, 1, 1);
          endDate = new DateTime(9999, 12, 31);
          break;
        case ChartTypes.TrackDaily:
          startDate = dateTime;
          endDate = startDate.AddDays(1);
          break;
        case ChartTypes.TrackWeekly:
          startDate = dateTime.FirstDateInWeek();
          endDate = startDate.AddDays(7);
          break;
        case ChartTypes.TrackMonthly:
          startDate = new DateTime(dateTime.Year, dateTime.Month, 1);
          endDate = startDate.AddMonths(1);
          break;
        case ChartTypes.TrackYearly:
          startDate = new DateTime(dateTime.Year, 1, 1);
          endDate = startDate.AddYears(1);
          break;
      }

      return (startDate, endDate);
    }

    /// <summary>
    /// Fills three totals for one chart window in order: unique artists, total tracks, total plays.
    /// Each helper computes its own window through InternalGetDatesForArtistChart, so rolling
    /// windows are taken at slightly different moments. Only artist chart types produce a real
    /// range. If one call throws, the error is logged, and that field and any after it keep their
    /// defaults.
    /// </summary>
    public async Task<ChartTotals> GetArtistTotals(ChartTypes chartTypes, DateTime dateTime)
    {
      var res = new ChartTotals();
      try
      {
        res.UniqueArtists = await InternalGetUniqueArtistsForChart(chartTypes, dateTime);
        res.TotalTracks = await InternalGetTotalTracksForChart(chartTypes, dateTime);
        res.TotalPlays = await InternalGetTotalPlaysForChart(chartTypes, dateTime);
      }
      catch (Exception e)
      {
        Log.Error("Error when getting artist totals.", e);
      }

      return res;
    }

    /// <summary>
    /// Scalar from the unique-artist totals SQL for the active user and the artist-chart window.
    /// </summary>
    private async Task<int> InternalGetUniqueArtistsForChart(ChartTypes chartTypes, DateTime dateTime)
    {
      (var startDate, var endDate) = InternalGetDatesForArtistChart(chartTypes, dateTime);
      var p = new List<DatabaseParameter>
        {
          new("@userid", HeliumGlobal.Instance.ActiveUserId),
          new("@startd", startDate),
          new("@endd", endDate)
        };
      var sql = Sql.StatisticsSqlRepository.GetUniqueArtistTotalsSql();

      return await ExecuteScalarAsIntAsync(sql,p);
    }

    /// <summary>
    /// Scalar from the total-plays SQL, using the same parameters and window as the unique-artist
    /// count.
    /// </summary>
    private async Task<int> InternalGetTotalPlaysForChart(ChartTypes chartTypes, DateTime dateTime)
    {
      (var startDate, var endDate) = InternalGetDatesForArtistChart(chartTypes, dateTime);
      var p = new List<DatabaseParameter>
        {
          new("@userid", HeliumGlobal.Instance.ActiveUserId),
          new("@startd", startDate),
          new("@endd", endDate)
        };
      var sql = Sql.StatisticsSqlRepository.GetTotalPlaysTotalsSql();

      return await ExecuteScalarAsIntAsync(sql,p);
    }

    /// <summary>
    /// Counts rows rather than reading a scalar, so the SQL must return one row per track. Failures
    /// propagate to GetArtistTotals.
    /// </summary>
    private async Task<int> InternalGetTotalTracksForChart(ChartTypes chartTypes, DateTime dateTime)
    {
      var res = 0;
      (var startDate, var endDate) = InternalGetDatesForArtistChart(chartTypes, dateTime);

      var p = new List<DatabaseParameter>
        {
          new("@userid", HeliumGlobal.Instance.ActiveUserId),
          new("@startd", startDate),
          new("@endd", endDate)
        };
      var sql = Sql.StatisticsSqlRepository.GetTotalTracksTotalsSql();

      using var con = GetConnection;
      await using var reader = await ExecuteReaderAsync(sql,con,p);
      while (await reader.ReadAsync())
      {
        res++;
      }

      return res;
    }
  }
}
