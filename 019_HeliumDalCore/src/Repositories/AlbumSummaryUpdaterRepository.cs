/*
 * Recomputes the summary row for one album in tblAlbums from its tracks in tblDetail, their artist
 * links in tblArtist_x_Detail and the current user's ratings, then writes the album's rating to
 * tblAlbumRating. Both other public methods call the seven-argument UpdateAlbumSummaryById. That
 * method first derives the album artist, artist sort order, subtitle, folder and a replacement
 * album name through private helpers, each running its own query. It then reads one grouped row
 * into an AlbumSummaryHolder and builds an UPDATE whose SET syntax depends on the database type.
 * If the grouped query returns no row, the album row is deleted instead. The class shares no state
 * between calls beyond the injected services.
 */
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Data.Common;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories.Base;
using Helium.Utils;

using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using FileSystemHelper = Helium.Core.Utils.FileSystemHelper;
namespace Helium.Dal.Core.Repositories
{
    /// <summary>
    /// All SQL is built with string.Format from integer ids and helper-quoted strings, and runs
    /// through the base class's ExecuteReader, ExecuteScalar and ExecuteNonQuery.
    /// </summary>
    public class AlbumSummaryUpdaterRepository : RepositoryBase, IAlbumSummaryUpdaterRepository, Helium.Dal.Core.Abstractions.Interfaces.IAlbumSummaryUpdaterRepository
    {
        /// <summary>
        /// Supplies DatabaseType, which picks the MySQL unboxing path for COUNT results and the
        /// SET-clause rewrite for SQLite and PostgreSQL.
        /// </summary>
        private readonly IConnection _connection;
        /// <summary>
        /// Quotes the string values and the added date before they are formatted into the UPDATE
        /// text.
        /// </summary>
        private readonly Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers _databaseHelpers;
        /// <summary>
        /// Its UserId limits the grouped query to this user's tblRating rows and picks which
        /// tblAlbumRating row is updated.
        /// </summary>
        private readonly ICurrentUser _currentUser;
        /// <summary>
        /// Provides the VariousArtists text, used as the artist value when tracks disagree and as
        /// the test for setting IsVa.
        /// </summary>
        private readonly IGeneralSettings _generalSettings;

        /// <summary>
        /// Ordinal positions, counted from 0, of the columns in the grouped SELECT of
        /// UpdateAlbumSummaryById: Album_ID is 0, AvgRating 1, TotalItems 7, AlbumName 16 and
        /// AlbumVersion 20. Changing the SELECT list means renumbering these.
        /// </summary>
        private const int SDBID_ALBUM_ID = 0;
        private const int SDBID_RATING = 1;
        private const int SDBID_TOTAL_CDS = 2;
        private const int SDBID_PART_OF_SERIES = 3;
        private const int SDBID_RELEASE_YEAR = 4;
        private const int SDBID_RELEASE_TYPE = 5;
        private const int SDBID_ALBUM_SORT_ORDER = 6;
        private const int SDBID_ALBUM_SUBTITLE = 7;
        private const int SDBID_TOTAL_ITEMS = 7;
        private const int SDBID_TOTAL_LENGTH = 8;
        private const int SDBID_TOTAL_SIZE = 9;
        private const int SDBID_PUBLISHER = 10;
        private const int SDBID_RECYEAR = 11;
        private const int SDBID_ALBUM_ARTIST = 12;
        private const int SDBID_ARTIST = 13;
        private const int SDBID_ARTIST_SORTORDER = 14;
        private const int SDBID_ALBUM_ARTIST_DETAIL = 15;
        private const int SDBID_ALBUM_NAME = 16;
        private const int SDBID_MIXMASTER = 17;
        private const int SDBID_ALBUM_PATH = 18;
        private const int SDBID_TOTAL_ARTISTS = 19;
        private const int SDBID_ALBUM_VERSION = 20;

        /// <summary>
        /// The connection goes to the base class, which runs the queries, and is also kept in a
        /// field for dialect checks.
        /// </summary>
        public AlbumSummaryUpdaterRepository(IConnection connection,
                                Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers databaseHelpers,
                                ICurrentUser currentUser,
                                IGeneralSettings generalSettings,
                                IImLog log,
                                IExtendedLogging extendedLogging)
            : base(connection, log, extendedLogging)
        {
            _connection = connection;
            _databaseHelpers = databaseHelpers;
            _currentUser = currentUser;
            _generalSettings = generalSettings;
        }
        
        /// <summary>
        /// Collects the distinct subtitles of the album's tracks in disc order and joins them with
        /// '/'. Example: disc 1 'Live', disc 2 'Acoustic', disc 3 'Live' gives 'Live/Acoustic'. An
        /// album with no tracks gives an empty string.
        /// </summary>
        private string getAlbumSubtitleForAlbum(int albumId)
        {
            var retVal = string.Empty;
            var subTitles = new List<string>();

            var sSql = string.Format("SELECT DISTINCT albumsubtitle, current_cd FROM tblDetail WHERE Album_ID = {0} ORDER BY current_cd",
                                     albumId);

            using (var dataReader = ExecuteReader(sSql))
            {
                while (dataReader.Read())
                {
                    var s = GetDbString(dataReader, 0, "");
                    // The query returns distinct subtitle-and-disc pairs, so one subtitle can come
                    // back once per disc; this check drops the repeats and keeps the order in
                    // which each first appears.
                    if (!subTitles.Contains(s))
                        subTitles.Add(s);
                }
            }

            // An empty subtitle keeps its slot: '' on disc 1 and 'Live' on disc 2 give '/Live',
            // because Trim removes only whitespace.
            retVal = string.Join("/", subTitles).Trim();

            return !string.IsNullOrEmpty(retVal) ? retVal : string.Empty;
        }

        /// <summary>
        /// Returns the largest Album value over the album's tracks by the database's string
        /// ordering. It is used only when fromAdd is false, as the candidate replacement name.
        /// </summary>
        private string getAlbumNameFromDetail(int albumId)
        {
            var sSql = string.Format("SELECT MAX(tblDetail.Album) FROM tblDetail WHERE tblDetail.album_id = {0}", albumId);
            return ExecuteScalarAsString(sSql);
        }

        /// <summary>
        /// Counts items for an album whose grouped row reports MixMaster 1. The count is the rows
        /// that have a parent plus the rows whose MixMaster is not 1. For 5 child rows and 3 rows
        /// with MixMaster 0 it returns 8. A row matching both conditions counts twice, and rows
        /// with a NULL MixMaster fail the SQL &lt;&gt; test, so the second query skips them.
        /// </summary>
        private int getTotalTracksForSubtrackedAlbum(int albumId)
        {
            var subtrackCount = 0;
            var sql = string.Format("SELECT COUNT(detail_id) FROM tblDetail WHERE album_id={0} and Parent_Detail_ID IS NOT NULL", albumId);
            // MySQL returns COUNT as a boxed long, which must be unboxed as long before narrowing
            // to int; casting the object straight to int would throw InvalidCastException.
            if (_connection.DatabaseType == DatabaseTypes.MySQL)
            {
                var testObj = ExecuteScalar(sql);
                var l = (long) testObj;
                subtrackCount = (int) l;
            }
            else
                subtrackCount = Convert.ToInt32(ExecuteScalar(sql));

            var nonMixMasterCount = 0;
            sql = string.Format("SELECT COUNT(detail_id) FROM tblDetail WHERE album_id={0} and MixMaster<>1", albumId);
            if (_connection.DatabaseType == DatabaseTypes.MySQL)
            {
                var testObj = ExecuteScalar(sql);
                var l = (long) testObj;
                nonMixMasterCount = (int) l;
            }
            else
                nonMixMasterCount = Convert.ToInt32(ExecuteScalar(sql));

            return subtrackCount + nonMixMasterCount;
        }

        /// <summary>
        /// Chooses the album folder from two distinct track folders. Paths that are equal ignoring
        /// case return albumPath. When FileSystemHelper reports them as the same album, the last
        /// segment of albumPath decides. A segment of 10 characters or fewer returns the parent
        /// folder, and a longer one keeps albumPath whole. Example: 'D:\Music\Album\CD1' has
        /// segment 'CD1' of length 3, so 'D:\Music\Album' is returned. Otherwise albumPath is
        /// returned.
        /// </summary>
        private string getAlbumPath(string albumPath, string detailPath)
        {
            if (string.Equals(albumPath, detailPath, StringComparison.InvariantCultureIgnoreCase))
                return albumPath;

            if (FileSystemHelper.IsSameAlbumByPath(albumPath, detailPath))
            {
                var lastIndx = albumPath.LastIndexOf('/');
                // Uses whichever separator comes later, so both backslash and forward-slash paths
                // split at their final segment.
                if (lastIndx < albumPath.LastIndexOf('\\')) lastIndx = albumPath.LastIndexOf('\\');
                var path = albumPath.Substring(0, lastIndx);
                var lastPart = albumPath.Substring(lastIndx + 1);
                if (lastPart.Length > 10)
                    return albumPath;

                return path;
            }
            return albumPath;
        }

        /// <summary>
        /// Returns a folder only when the album's tracks lie in exactly two distinct paths, passing
        /// the alphabetically first as albumPath. One path, three or more, or none give an empty
        /// string, and the caller then keeps the MAX(path) from its grouped row.
        /// </summary>
        private string calculateAlbumPath(int albumId)
        {
            string albumPath = string.Empty;
            string sSql =
                string.Format(
                    "SELECT DISTINCT tblDetail.path FROM   tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID WHERE   tblAlbums.Album_ID={0} ORDER BY tblDetail.path;",
                    albumId);

            var dataReader = ExecuteReader(sSql);
            var detailPaths = new List<string>();
            while (dataReader.Read())
            {
                detailPaths.Add(GetDbString(dataReader, 0, ""));
            }
            dataReader.Close();

            if (detailPaths.Count == 2)
            {
                var dbAlbumPath = detailPaths[0];
                var detailAlbumPath = detailPaths[1];
                albumPath = getAlbumPath(dbAlbumPath, detailAlbumPath);
            }

            return albumPath;
        }

        /// <summary>
        /// Takes the first distinct non-empty AlbumArtist of the album's tracks, switching to the
        /// VariousArtists text as soon as a second distinct value is read. Only if that gives
        /// nothing does it apply the same rule to each track's first-listed artist (OrderNumber 1)
        /// in tblArtist_x_Detail. Example: tracks tagged 'A', 'A' and 'B' give two distinct rows,
        /// so the result is the VariousArtists text. No tags and no linked artists give an empty
        /// string.
        /// </summary>
        private string getAlbumArtist(int albumId)
        {
            var foundAlbumArtist = false;
            var sSql = string.Format(
                "SELECT DISTINCT tblDetail.AlbumArtist FROM tblDetail WHERE (tblDetail.album_id={0}) AND (tblDetail.AlbumArtist IS NOT NULL) AND (tblDetail.AlbumArtist <> '');",
                                     albumId);
            var dataReader = ExecuteReader(sSql);

            var idx = 0;
            var albumArtist = string.Empty;
            while (dataReader.Read())
            {
                if (idx == 0)
                    albumArtist = GetDbString(dataReader, 0, "");
                else
                {
                    // A second distinct row means the tracks disagree, so the generic text is used
                    // and reading stops.
                    albumArtist = _generalSettings.VariousArtists;
                    break;
                }
                ++idx;
            }
            dataReader.Close();

            if (!string.IsNullOrEmpty(albumArtist))
                foundAlbumArtist = true;

            if (!foundAlbumArtist)
            {
                sSql =
                    string.Format(
                        "SELECT DISTINCT tblArtist_x_Detail.artist FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID WHERE (tblDetail.album_id={0}) AND (tblArtist_x_Detail.OrderNumber=1) ;",
                        albumId);
                dataReader = ExecuteReader(sSql);

                albumArtist = string.Empty;
                idx = 0;
                while (dataReader.Read())
                {
                    if (idx == 0)
                        albumArtist = GetDbString(dataReader, 0, "");
                    else
                    {
                        albumArtist = _generalSettings.VariousArtists;
                        break;
                    }
                    ++idx;
                }
                dataReader.Close();
            }

            return albumArtist;
        }

        /// <summary>
        /// Applies the same first-value-or-VariousArtists rule to sort orders. It reads
        /// tblDetail.AlbumArtistSortOrder first, then the artist link's ArtistSortOrder, both for
        /// tracks with a first-listed artist. Neither query drops NULL or empty values, so a NULL
        /// next to a real value counts as a second distinct row and gives the VariousArtists text.
        /// </summary>
        private string getAlbumArtistSortOrder(int albumId)
        {
            var foundSortOrder = false;
            var sSql =
                string.Format(
                    "SELECT DISTINCT tblDetail.AlbumArtistSortOrder FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID WHERE (tblDetail.album_id={0}) AND (tblArtist_x_Detail.OrderNumber=1)",
                    albumId);
            var dataReader = ExecuteReader(sSql);

            var idx = 0;
            var artistSortOrder = string.Empty;
            while (dataReader.Read())
            {
                if (idx == 0)
                    artistSortOrder = GetDbString(dataReader, 0, "");
                else
                {
                    artistSortOrder = _generalSettings.VariousArtists;
                    break;
                }

                ++idx;
            }
            dataReader.Close();

            if (!string.IsNullOrEmpty(artistSortOrder))
                foundSortOrder = true;

            // Also reached when the only distinct value was NULL or empty, so tracks with no
            // album-artist sort order fall through to the artist link's value.
            if (!foundSortOrder)
            {
                sSql =
                    string.Format(
                        "SELECT DISTINCT tblArtist_x_Detail.ArtistSortOrder FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID WHERE (tblDetail.album_id={0}) AND (tblArtist_x_Detail.OrderNumber=1) ;",
                        albumId);
                dataReader = ExecuteReader(sSql);

                artistSortOrder = string.Empty;
                idx = 0;
                while (dataReader.Read())
                {
                    if (idx == 0)
                        artistSortOrder = GetDbString(dataReader, 0, "");
                    else
                    {
                        artistSortOrder = _generalSettings.VariousArtists;
                        break;
                    }

                    ++idx;
                }
                dataReader.Close();
            }

            return artistSortOrder;
        }

        /// <summary>
        /// Non-empty default values from the caller take precedence over the values worked out from
        /// the tracks. With fromAdd true, isVariousArtists and addedDate are used as given.
        /// Otherwise both the various flag and the album name are derived from the stored data.
        /// </summary>
        /// <summary>
        /// The async form of the current interface; runs the summary on this repository's
        /// connection.
        /// </summary>
        public Task UpdateAlbumSummaryByIdAsync(int albumId, DateTime? addedDate, bool fromAdd, byte itemType, IConnection con, string defAlbumArtist = "",
            string defAlbumSortOrder = "", bool isVariousArtists = false, string defAlbumSubtitle = "")
        {
            // Runs the whole update synchronously and then returns an already completed task.
            // Errors are thrown by this call itself rather than through the task, and itemType and
            // con are not used.
            UpdateAlbumSummaryById(albumId, addedDate, fromAdd, defAlbumArtist, defAlbumSortOrder, isVariousArtists, defAlbumSubtitle);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The form the current interface names; runs the summary on this repository's connection
        /// whatever the item type and connection passed.
        /// </summary>
        public void UpdateAlbumSummaryById(int albumId, DateTime? addedDate, bool fromAdd, byte itemType, System.Data.IDbConnection con, string defAlbumArtist = "",
            string defAlbumSortOrder = "", bool isVariousArtists = false, string defAlbumSubtitle = "")
        {
            UpdateAlbumSummaryById(albumId, addedDate, fromAdd, defAlbumArtist, defAlbumSortOrder, isVariousArtists, defAlbumSubtitle);
        }

        /// <summary>
        /// The derivations below each open and close their own reader or scalar query before the
        /// grouped reader opens, so the readers run one after another.
        /// </summary>
        public void UpdateAlbumSummaryById(int albumId, DateTime? addedDate, bool fromAdd, string defAlbumArtist = "", 
            string defAlbumSortOrder = "", bool isVariousArtists = false, string defAlbumSubtitle = "")
        {
            var rating = 0;
            var albumArtist = GetAlbumArtist(albumId, defAlbumArtist);
            var albumArtistSortOrder = GetAlbumArtistSortOrder(albumId, defAlbumSortOrder);
            var albumSubtitle = GetAlbumSubtitle(albumId, defAlbumSubtitle);
            var albumPath = calculateAlbumPath(albumId);
            // Empty when fromAdd is true, because only the non-add branch compares album names.
            var changedAlbumName = GetChangedAlbumName(albumId, fromAdd);
            var gotExceptionOnAlbumSummary = false;

            DbDataReader dataReader = null;
            // Returns one grouped row for the album, built from its top-level tracks
            // (Parent_detail_id NULL) that also have a tblRating row for the current user. Tracks
            // without such a rating drop out of every total. An album where none remain returns no
            // row and is deleted below.
            string sSql = string.Format(@"SELECT
                tblAlbums.Album_ID, 
                Avg(tblRating.rating) AS AvgRating, 
                Max(tblDetail.total_cds) AS total_cds, 
                Max(tblDetail.PartOfSeries) AS PartOfSeries, 
                Max(tblDetail.relyear) AS relyear, 
                Max(tblDetail.releasetype) AS releasetype, 
                Max(tblDetail.albumsortorder) AS albumsortorder, 
                Count(tblDetail.Detail_ID) AS TotalItems, 
                Sum(tblDetail.songlength) AS TotalLength, 
                Sum(tblDetail.filesize/1048576.0) AS TotalSize, 
                Max(tblDetail.publisher) AS publisher, 
                Max(tblDetail.recyear) AS recyear, 
                tblAlbums.albumartist AS albumartist, 
                Max(tblDetail.artist) AS artist, 
                Max(tblDetail.artistsortorder) AS artistsortorder, 
                Max(tblDetail.albumartist) AS albumartist2, 
                tblAlbums.AlbumName, 
                Max(tblDetail.mixmaster) AS mixmaster, 
                Max(tblDetail.path) AS AlbumPath, 
                Max(tblDetail.TotalArtists) AS TotalArtists, 
                Max(tblDetail.albumversion) as AlbumVersion 
            FROM 
                (tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID) 
            INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID 
            WHERE 
                (tblAlbums.Album_ID={0}) AND (tblRating.User_ID = {1}) AND (tblDetail.Parent_detail_id is null) 
            GROUP BY 
                tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.albumartist;",
                                            albumId, _currentUser.UserId);

            // If the query fails, it is logged at Info level and the method returns without
            // updating or deleting anything.
            try
            {
                dataReader = ExecuteReader(sSql);
            }
            catch (Exception ex)
            {
                Log.Info("Error in UpdateAlbumSummaryById: " + sSql + " message: " + ex.Message);
                gotExceptionOnAlbumSummary = true;
            }

            if (!gotExceptionOnAlbumSummary)
            {
                var albs = new AlbumSummaryUpdaterRepository.AlbumSummaryHolder();
                var mixMaster = 0;
                string albumversion = string.Empty;
                var gotItems = false;
                // Only the first row is used, because the loop ends with break.
                while (dataReader.Read())
                {
                    gotItems = true;
                    // The average rating is read as an integer and passed through
                    // HeliumHelpers.GetAlbumRating; the result is written to tblAlbumRating at the
                    // end.
                    rating = HeliumHelpers.GetAlbumRating(GetDbInteger(dataReader, SDBID_RATING, 0));
                    var partOfSeries = GetDbString(dataReader, SDBID_PART_OF_SERIES, "");
                    var releaseYear = GetDbInteger(dataReader, SDBID_RELEASE_YEAR, 0);
                    var recordingYear = GetDbInteger(dataReader, SDBID_RECYEAR, 0);
                    var albumSubTitle = albumSubtitle;
                    var albumSortOrder = GetDbString(dataReader, SDBID_ALBUM_SORT_ORDER, "");
                    var albumName = GetDbString(dataReader, SDBID_ALBUM_NAME, "");
                    // If no track has an album sort order, the album sorts by its stored name from
                    // tblAlbums.
                    if (string.IsNullOrEmpty(albumSortOrder)) albumSortOrder = albumName;

                    var publisher = GetDbString(dataReader, SDBID_PUBLISHER, "");

                    var numFiles = 0;
                    mixMaster = GetDbInteger(dataReader, SDBID_MIXMASTER, 0);
                    // TotalItems counts top-level rated tracks only; for a mix-master album it is
                    // replaced after the loop.
                    numFiles = GetDbInteger(dataReader, SDBID_TOTAL_ITEMS, 0);

                    var totalLength = GetDbInteger(dataReader, SDBID_TOTAL_LENGTH, 0);
                    // The query sums filesize divided by 1048576.0, so this value is in units of
                    // 1048576 bytes before being read as an integer.
                    var totalSize = GetDbInteger(dataReader, SDBID_TOTAL_SIZE, 0);

                    var releaseType = GetDbInteger(dataReader, SDBID_RELEASE_TYPE, 0);
                    // Negative release types are stored as 0.
                    if (releaseType <= 0) releaseType = 0;

                    var totalCds = GetDbInteger(dataReader, SDBID_TOTAL_CDS, 0);
                    // A missing or non-positive disc count is stored as 1.
                    if (totalCds <= 0) totalCds = 1;

                    var detailAlbumPath = GetDbString(dataReader, SDBID_ALBUM_PATH, "");
                    albumversion = GetDbString(dataReader, SDBID_ALBUM_VERSION, "");

                    // When calculateAlbumPath found a two-folder result, it replaces the MAX(path)
                    // read here.
                    if (!string.IsNullOrEmpty(albumPath))
                        detailAlbumPath = albumPath;

                    albs.AlbumName = albumName;

                    int isVarious = 0;
                    string sAddedDate = string.Empty;
                    // A new album takes its various flag and added date from the caller. The date
                    // becomes a quoted 'yyyy-MM-dd HH:mm:ss' literal, or the text NULL when it is
                    // absent.
                    if (fromAdd)
                    {
                        if (isVariousArtists)
                            isVarious = 1;

                        var dateFormat = "yyyy-MM-dd HH:mm:ss";
                        if (!addedDate.HasValue)
                            sAddedDate = "NULL";
                        else
                        {
                            sAddedDate = addedDate.Value.ToString(dateFormat);
                            sAddedDate = _databaseHelpers.QuotedStr(sAddedDate);
                        }
                    }
                    else
                    {
                        // The column name is substituted as SQL text, so the UPDATE assigns
                        // AddedDate its own value.
                        sAddedDate = "tblAlbums.AddedDate";
                        // IsVa is set when the derived album artist equals the VariousArtists text
                        // ignoring case, which includes the case where the tracks disagreed.
                        if (albumArtist.Equals(_generalSettings.VariousArtists, StringComparison.InvariantCultureIgnoreCase))
                            isVarious = 1;
                        else
                            isVarious = 0;

                        // The stored name is replaced by the tracks' MAX album name only when the
                        // two differ beyond letter case.
                        if (!albumName.Equals(changedAlbumName, StringComparison.InvariantCultureIgnoreCase))
                            albs.AlbumName = changedAlbumName;
                    }

                    albs.NumFiles = numFiles;
                    albs.TotalSize = totalSize;
                    albs.TotalLength = totalLength;
                    albs.AlbumArtist = albumArtist;
                    albs.ReleaseType = releaseType;
                    albs.TotalCds = totalCds;
                    albs.PartOfSeries = partOfSeries;
                    albs.Releaseyear = releaseYear;
                    albs.AlbumSortOrder = albumSortOrder;
                    albs.AlbumSubtitle = albumSubTitle;
                    albs.Publisher = publisher;
                    albs.AlbumArtistSortOrder = albumArtistSortOrder;
                    albs.AlbumPath = detailAlbumPath;
                    albs.Albumversion = albumversion;
                    albs.RecordingYear = recordingYear;
                    // AddedDate holds SQL text, not a date: a quoted literal, NULL or a column
                    // reference.
                    albs.AddedDate = sAddedDate;
                    albs.IsVarious = isVarious;
                    albs.AlbumId = albumId;
                    break;
                }
                dataReader.Close();

                // No row means no rated top-level track is left, so the album's tblAlbums row is
                // removed; a failed delete is only logged.
                if (!gotItems)
                {
                    try
                    {
                        sSql = string.Format("DELETE FROM tblAlbums WHERE album_id={0}", albumId);
                        ExecuteNonQuery(sSql);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error in UpdateAlbumSummaryById (1): " + sSql, ex);
                    }
                }
                else
                {
                    // mixMaster is the MAX over the album's rows, so a single mix-master track is
                    // enough to switch to the subtrack-based count.
                    if (mixMaster == 1)
                        albs.NumFiles = getTotalTracksForSubtrackedAlbum(albumId);

                    // With no date, the first template writes AddedDate back to itself and never
                    // uses argument 15. A new album added without a date therefore keeps whatever
                    // date its row already has.
                    if (albs.AddedDate == null || albs.AddedDate.Equals("NULL", StringComparison.InvariantCultureIgnoreCase))
                        sSql = string.Format(@"UPDATE tblAlbums SET   tblAlbums.TotalItems = {0},   tblAlbums.TotalSize = {1},   tblAlbums.TotalLength = {2},   tblAlbums.AlbumArtist = {3},   tblAlbums.ReleaseType = {4},   tblAlbums.TotalCDs = {5},   tblAlbums.PartOfSeries = {6},   tblAlbums.ReleaseYear = {7},   tblAlbums.AlbumSortorder = {8},   tblAlbums.AlbumSubtitle = {9},   tblAlbums.AlbumLabel = {10},   tblAlbums.ArtistSortOrder = {11},   tblAlbums.AlbumPath = {12},   tblAlbums.AlbumVersion = {13},   tblAlbums.RecYear = {14},   tblAlbums.AddedDate = tblAlbums.AddedDate,   tblAlbums.IsVa = {16},   tblAlbums.AlbumName = {17} WHERE   (tblAlbums.album_id={18});",
                                            albs.NumFiles, albs.TotalSize, albs.TotalLength, _databaseHelpers.QuotedArg(albs.AlbumArtist),
                                            albs.ReleaseType, albs.TotalCds, _databaseHelpers.QuotedArg(albs.PartOfSeries),
                                            albs.Releaseyear, _databaseHelpers.QuotedArg(albs.AlbumSortOrder), _databaseHelpers.QuotedArg(albs.AlbumSubtitle),
                                            _databaseHelpers.QuotedArg(albs.Publisher), _databaseHelpers.QuotedArg(albs.AlbumArtistSortOrder), _databaseHelpers.QuotedArg(albs.AlbumPath),
                                            _databaseHelpers.QuotedArg(albs.Albumversion), albs.RecordingYear,
                                            albs.AddedDate, albs.IsVarious, _databaseHelpers.QuotedArg(albs.AlbumName), albumId);
                    else
                        sSql = string.Format(@"UPDATE tblAlbums SET   tblAlbums.TotalItems = {0},   tblAlbums.TotalSize = {1},   tblAlbums.TotalLength = {2},   tblAlbums.AlbumArtist = {3},   tblAlbums.ReleaseType = {4},   tblAlbums.TotalCDs = {5},   tblAlbums.PartOfSeries = {6},   tblAlbums.ReleaseYear = {7},   tblAlbums.AlbumSortorder = {8},   tblAlbums.AlbumSubtitle = {9},   tblAlbums.AlbumLabel = {10},   tblAlbums.ArtistSortOrder = {11},   tblAlbums.AlbumPath = {12},   tblAlbums.AlbumVersion = {13},   tblAlbums.RecYear = {14},   tblAlbums.AddedDate = {15},   tblAlbums.IsVa = {16},   tblAlbums.AlbumName = {17} WHERE   (tblAlbums.album_id={18});",
                                            albs.NumFiles, albs.TotalSize, albs.TotalLength, _databaseHelpers.QuotedArg(albs.AlbumArtist),
                                            albs.ReleaseType, albs.TotalCds, _databaseHelpers.QuotedArg(albs.PartOfSeries),
                                            albs.Releaseyear, _databaseHelpers.QuotedArg(albs.AlbumSortOrder), _databaseHelpers.QuotedArg(albs.AlbumSubtitle),
                                            _databaseHelpers.QuotedArg(albs.Publisher), _databaseHelpers.QuotedArg(albs.AlbumArtistSortOrder), _databaseHelpers.QuotedArg(albs.AlbumPath),
                                            _databaseHelpers.QuotedArg(albs.Albumversion), albs.RecordingYear,
                                            albs.AddedDate, albs.IsVarious, _databaseHelpers.QuotedArg(albs.AlbumName),
                                            albumId);

                    // SQLite and PostgreSQL take no table name before the columns set.
                    if (_connection.DatabaseType == DatabaseTypes.SQLite || _connection.DatabaseType == DatabaseTypes.PostgreSQL)
                        sSql = sSql.Replace("SET   tblAlbums.", "SET   ").Replace(",   tblAlbums.", ",   ");

                    try
                    {
                        ExecuteNonQuery(sSql);
                    }
                    catch
                    {
                        // A failed album update is logged and the rating update below still runs;
                        // errors from that update are not caught here.
                        Log.Error("Error updating album: " + sSql);
                    }
                    // Changes only an existing row for this album and user; if there is none, no
                    // rating is written.
                    sSql = string.Format("UPDATE tblAlbumRating SET rating = {0} WHERE Album_ID = {1} AND User_ID = {2}",
                                                 rating, albumId, _currentUser.UserId);
                    ExecuteNonQuery(sSql);
                }
            }
        }

        private string GetChangedAlbumName(int albumId, bool fromAdd)
        {
            var retVal = string.Empty;
            if (!fromAdd)
                retVal = getAlbumNameFromDetail(albumId);

            return retVal;
        }

        private string GetAlbumSubtitle(int albumId, string defAlbumSubtitle)
        {
            var retVal = string.Empty;
            if (!string.IsNullOrEmpty(defAlbumSubtitle))
                retVal = defAlbumSubtitle;
            else
                retVal = getAlbumSubtitleForAlbum(albumId);

            return retVal;
        }

        private string GetAlbumArtistSortOrder(int albumId, string defAlbumSortOrder)
        {
            var retVal = string.Empty;
            if (!string.IsNullOrEmpty(defAlbumSortOrder))
                retVal = defAlbumSortOrder;
            else
                retVal = getAlbumArtistSortOrder(albumId);

            return retVal;
        }

        private string GetAlbumArtist(int albumId, string defAlbumArtist)
        {
            var retVal = string.Empty;
            if (!string.IsNullOrEmpty(defAlbumArtist))
                retVal = defAlbumArtist;
            else
                retVal = getAlbumArtist(albumId);

            return retVal;
        }

        /// <summary>
        /// Carries one album's values into the UPDATE's format arguments. AddedDate is SQL text,
        /// and IsVarious is 0 or 1, as the IsVa column receives it.
        /// </summary>
        internal class AlbumSummaryHolder
        {
            public int NumFiles { get; set; }
            public int TotalSize { get; set; }
            public int TotalLength { get; set; }
            public string AlbumArtist { get; set; }
            public int ReleaseType { get; set; }
            public int TotalCds { get; set; }
            public string PartOfSeries { get; set; }
            public int Releaseyear { get; set; }
            public string AlbumSortOrder { get; set; }
            public string AlbumSubtitle { get; set; }
            public string Publisher { get; set; }
            public string AlbumArtistSortOrder { get; set; }
            public string AlbumPath { get; set; }
            public string Albumversion { get; set; }
            public int RecordingYear { get; set; }
            public string AddedDate { get; set; }
            public int IsVarious { get; set; }
            public int AlbumId { get; set; }
            public string AlbumName { get; set; }
        }
    }

}
