/*
 * Turns a smart playlist definition into an ordered list of track ids. The playlist items are
 * serialized to JSON for a query engine, and its query text becomes the WHERE clause of a SELECT
 * DISTINCT over tbldetail, whose FROM list comes from FromGenerator. Without a limiter every
 * matching id is returned. With one, the matches are read in the limiter's sort order and then
 * walked either in order or at random. Tracks are added while a running total of minutes, hours,
 * megabytes, gigabytes or songs stays under the limit.
 */
namespace Helium.Dal.Core.Repositories
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Helium.Abstractions.Interfaces;
    using Helium.Dal.Core.Abstractions.Interfaces;
    using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
    using Helium.Abstractions.Types;
    using Base;
    using FromGenerator;
    using Newtonsoft.Json;

    public class SmartPlaylistsRepository : RepositoryBase, ISmartPlaylist
    {
        private IConnection connection;
        private readonly IDatabaseHelpers databaseHelpers;
        /// <summary>
        /// The number of bytes in a megabyte, used to turn Filesize into megabytes for the MB
        /// limit.
        /// </summary>
        private const int MEGABYTE = 1048576;
        public SmartPlaylistsRepository(IConnection connection, IDatabaseHelpers databaseHelpers, IExtendedLogging extendedLogging) : base(connection, extendedLogging)
        {
            this.connection = connection;
            this.databaseHelpers = databaseHelpers;
        }

        private string getActualQuery(string qry, string customSort)
        {
            var generatingSql = "SELECT DISTINCT tbldetail.detail_id, tbldetail.filesize, tbldetail.songlength ";
            // Only for databases other than SQL Server, the sort expression is also added to the
            // select list with every ASC and DESC removed. For example, customSort
            // "tbldetail.album DESC" adds ", tbldetail.album  ". Readers only use columns 0 to 2,
            // so these extra columns are never read.
            if ((Connection.DatabaseType != DatabaseTypes.SQLServer) && (!string.IsNullOrEmpty(customSort)))
                generatingSql = generatingSql + ", " + customSort.Replace("ASC", "").Replace("DESC", "") + " ";
            var fromGenerator = new FromGenerator(Log, false);
            // FromGenerator receives both the select text and the condition, and its result
            // becomes everything between FROM and WHERE.
            var additionalTables = fromGenerator.GenerateFrom(generatingSql, qry);

            var sql = generatingSql + " FROM " + additionalTables + " WHERE " + qry;
            if (!string.IsNullOrEmpty(customSort))
                sql = sql + " ORDER BY " + customSort;

            return sql;
        }

        /// <summary>
        /// Unlike GetTracksFromQuery, this keeps the file size and song length of each track, which
        /// the limiter needs.
        /// </summary>
        private IEnumerable<SmartPlaylistDataHelper> getSmartPlaylistDataFromQuery(string qry, string customSort)
        {
            var sql = getActualQuery(qry, customSort);

            var ret = new List<SmartPlaylistDataHelper>();
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    var item = new SmartPlaylistDataHelper
                    {
                        Id = databaseHelpers.GetDbInt(reader, 0),
                        Filesize = databaseHelpers.GetDbInt(reader, 1),
                        Songlength = databaseHelpers.GetDbInt(reader, 2)
                    };
                    ret.Add(item);
                }
            }
            return ret;
        }

        public IEnumerable<int> GetTracksFromQuery(string qry, string customSort)
        {
            var sql = getActualQuery(qry, customSort);

            var ret = new List<int>();
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    ret.Add(databaseHelpers.GetDbInt(reader, 0));
                }
            }
            return ret;
        }

        public async Task<IEnumerable<int>> GetTracksForSmartPlaylist(SmartPlaylistContainer smp, IQueryEngine queryEngine)
        {
            var json = JsonConvert.SerializeObject(smp.Items);
            // LoadQuery is called before every GetQuery call here. The text GetQuery returns is
            // used as the WHERE condition.
            queryEngine.LoadQuery(json);

            // Without a limiter no sort is applied, so ids come back in whatever order the
            // database returns them.
            if (!smp.Limiter.UseLimitor)
            {
                return GetTracksFromQuery(queryEngine.GetQuery(), string.Empty);
            }

            var res = new List<int>();

            var sourceTracks = getSmartPlaylistDataFromQuery(queryEngine.GetQuery(), smp.Limiter.GetSorting()).ToList();

            // The selection runs on a thread-pool task. res is filled inside the task and returned
            // only after the await completes.
            await Task.Run(() =>
            {
                var gigabyte = (long) 1024*(long) 1024*(long) 1024;

                long maxValueToUse = 0;

                var tracksSelected = new List<int>();

                var indexesAlreadyChecked = new List<int>();
                var shuffledList = new List<int>();

                var theLimitor = smp.Limiter;
                // Converts the limit into the unit of the per-track amounts. Minutes and Hours are
                // multiplied by 60 and 3600 to compare with Songlength, so 2 Hours gives 7200. GB
                // is multiplied by 1024*1024*1024 to compare with Filesize. MB stays in megabytes
                // because each Filesize is divided by MEGABYTE below. LimitToType.None leaves the
                // limit at 0.
                switch (theLimitor.LimitToType)
                {
                    case LimitToType.Minutes:
                        maxValueToUse = theLimitor.Number * 60;
                        break;
                    case LimitToType.Hours:
                        maxValueToUse = theLimitor.Number * 3600;
                        break;
                    case LimitToType.MB:
                        maxValueToUse = theLimitor.Number;
                        break;
                    case LimitToType.GB:
                        maxValueToUse = theLimitor.Number*gigabyte;
                        break;
                    case LimitToType.Songs:
                        maxValueToUse = theLimitor.Number;
                        break;
                }

                // Seeded from the clock, so random mode gives a different selection on each run.
                var rnd = new System.Random((int) System.DateTime.Now.Ticks);

                // indexesAlreadyChecked holds the candidate track ids in the same order as
                // sourceTracks, so one index addresses both lists.
                foreach (var smpHelper in sourceTracks)
                {
                    indexesAlreadyChecked.Add(smpHelper.Id);
                }

                var gotAllTracks = true;
                var index = 0;
                double runningTotal = 0;
                var maxTriedWithShuffle = false;

                while (gotAllTracks)
                {
                    var trackToBeAdded = 0;

                    int randomIndex;
                    // In random mode an index is drawn repeatedly until one not yet in
                    // shuffledList turns up. After more than 100 redraws in a row the whole
                    // selection stops, even if some indexes remain unvisited.
                    if (theLimitor.LimitToSelectedByType == LimitToSelectedByType.Random)
                    {
                        var retriesCount = 0;
                        randomIndex = rnd.Next(indexesAlreadyChecked.Count);
                        while (shuffledList.IndexOf(randomIndex) != -1)
                        {
                            randomIndex = rnd.Next(indexesAlreadyChecked.Count);
                            retriesCount++;
                            if (retriesCount > 100)
                            {
                                // we give up, this was not to be
                                maxTriedWithShuffle = true;
                                break;
                            }
                        }
                        if (!maxTriedWithShuffle)
                            shuffledList.Add(randomIndex);
                    }
                    else
                    {
                        // In order mode the index simply walks upward from 0.
                        randomIndex = index;
                    }


                    // With no candidates, trackToBeAdded stays 0 and the bounds check below
                    // rejects the index, so an empty query result gives an empty playlist.
                    if (indexesAlreadyChecked.Count > 0)
                    {
                        trackToBeAdded = indexesAlreadyChecked[randomIndex];
                    }

                    // Skips an id that was already chosen, so each track appears at most once in
                    // the result.
                    var shouldAdd = tracksSelected.IndexOf(trackToBeAdded) == -1;

                    if (shouldAdd && !maxTriedWithShuffle)
                    {
                        try
                        {
                            if (randomIndex < sourceTracks.Count)
                            {
                                var smpDataHelper = sourceTracks[randomIndex];
                                switch (theLimitor.LimitToType)
                                {
                                    case LimitToType.None:
                                        shouldAdd = true;
                                        break;
                                    case LimitToType.Minutes:
                                    case LimitToType.Hours:
                                    case LimitToType.MB:
                                    case LimitToType.GB:
                                        var trackAmount = smpDataHelper.Filesize;
                                        if (theLimitor.LimitToType == LimitToType.Hours || theLimitor.LimitToType == LimitToType.Minutes)
                                            trackAmount = smpDataHelper.Songlength;

                                        double amount = 0;
                                        switch (theLimitor.LimitToType)
                                        {
                                            case LimitToType.MB:
                                                amount = (double) trackAmount/MEGABYTE;
                                                break;
                                            case LimitToType.GB:
                                                amount = trackAmount;
                                                break;
                                            default:
                                                amount = trackAmount;
                                                break;
                                        }

                                        // A track that would reach or pass the limit is skipped,
                                        // but the walk goes on, so a later, smaller track can
                                        // still fit. For example, with a 10 MB limit and 9.5 MB
                                        // already taken, a 0.8 MB track is skipped and a later 0.4
                                        // MB track is added.
                                        if (runningTotal + amount < maxValueToUse)
                                        {
                                            runningTotal = runningTotal + amount;
                                            shouldAdd = true;
                                        }
                                        else
                                        {
                                            shouldAdd = false;
                                        }
                                        break;
                                    case LimitToType.Songs:
                                        // Every checked track is counted, and a limit of 0 means
                                        // no cap. With a limit of 3, the checks at totals 0, 1 and
                                        // 2 add tracks, and the fourth check ends the selection.
                                        if (runningTotal < maxValueToUse || maxValueToUse == 0)
                                            shouldAdd = true;
                                        else
                                        {
                                            // tried maxTriedWithShuffle, so we're done
                                            maxTriedWithShuffle = true;
                                            shouldAdd = false;
                                        }
                                        runningTotal = runningTotal + 1;
                                        break;
                                }
                            }
                            else
                            {
                                shouldAdd = false;
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    if (shouldAdd && !maxTriedWithShuffle)
                    {
                        SmartPlaylistDataHelper smpDataHelper = sourceTracks[randomIndex];
                        tracksSelected.Add(trackToBeAdded);
                        res.Add(smpDataHelper.Id);
                    }

                    // The Songs limit also sets maxTriedWithShuffle, so reaching the song count
                    // ends the selection the same way as running out of random retries.
                    if (maxTriedWithShuffle)
                        gotAllTracks = false;
                    else
                    {
                        // Random mode ends once every index has been drawn, and order mode ends
                        // after the last index.
                        if (theLimitor.LimitToSelectedByType == LimitToSelectedByType.Random)
                            gotAllTracks = shuffledList.Count < indexesAlreadyChecked.Count;
                        else
                        {
                            index += 1;
                            gotAllTracks = index < indexesAlreadyChecked.Count;
                        }
                    }
                }
            });
            return res;
        }

        #region Nested type: SqlConstants
        internal class SqlConstants
        {
            public const string SQL_GET_SEARCH_RESULT = @"SELECT tblDetail.detail_id FROM tblDetail WHERE tbldetail.artist LIKE {0} OR tbldetail.title LIKE {0} OR tbldetail.subtitle LIKE {0} OR tbldetail.remix LIKE {0} OR tbldetail.album LIKE {0} ";
        }
        #endregion

        /// <summary>
        /// One candidate row: Id is detail_id, and the other two values are read from the filesize
        /// and songlength columns of tbldetail.
        /// </summary>
        internal class SmartPlaylistDataHelper
        {
            public int Id { get; set; }
            
            public int Filesize { get; set; }

            public int Songlength { get; set; }
        }
    }
}
