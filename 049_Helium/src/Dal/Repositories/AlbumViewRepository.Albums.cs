/*
 * Reads and writes album data by building SQL strings in place and running them through the base
 * class's ExecuteReader, ExecuteNonQuery and scalar helpers. Every album-listing query selects the
 * same 22 columns in the same order, because GetAlbumFromReader reads them by position. The two
 * track queries share one long column list, which ReaderHelpers.GetTrackFromReader reads. Many
 * queries limit ratings, favourites and history to HeliumGlobal.Instance.ActiveUserId, so results
 * depend on which user is active at the moment of the call. Filtered queries pass the caller's SQL
 * condition to FromGenerator to get the FROM clause, then use the same condition as the WHERE
 * clause.
 */
using Helium.App.Models;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FromGenerator;
using Helium.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Types;
using Helium.App.Models.Types;
using Helium.Dal.Core;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Helpers;
using Helium.Dal.Interfaces;
using Helium.Models;
using Helium.App.Models.Helpers;
using ZalreLia.Abstractions.Types;
using Newtonsoft.Json;
using Helium.Utils;

namespace Helium.Dal.Repositories
{
    public partial class AlbumViewRepository : RepositoryBase, IAlbumViewDal
    {
        /// <summary>
        /// Used only by DeleteAlbum, which calls UpdateAffectedArtists for each track's detail id
        /// before any rows are deleted.
        /// </summary>
        private readonly IUpdateDetailRepository _updateDetailRepository;
        /// <summary>
        /// DeleteAlbum calls ClearData on this before the per-track calls, and reads
        /// AffectedArtistsList only after all of them.
        /// </summary>
        private readonly IArtistDatabaseHelpers _artistDatabaseHelpers;
        /// <summary>
        /// DeleteAlbum calls UpdateArtistTable on this after both delete statements have run.
        /// </summary>
        private readonly IArtistUpdaterRepository _artistGenreUpdater;
        /// <summary>
        /// GetSuggestedAlbums forwards its work to this object.
        /// </summary>
        private readonly ISimilarAlbums similarAlbums;

        /// <summary>
        /// Only DeleteAlbum fills this list, and it clears the list first, so it holds the artists
        /// from the most recent deletion. The property returns this same instance, so callers see
        /// later changes to it.
        /// </summary>
        private readonly List<string> affectedArtists = new List<string>();

        public List<string> AffectedArtists => affectedArtists;

        /// <summary>
        /// The connection, log and extended logging go to RepositoryBase. The log is also tagged
        /// with this class name.
        /// </summary>
        public AlbumViewRepository(IConnection connection, ILog log, IUpdateDetailRepository updateDetailRepository,
            IArtistDatabaseHelpers artistDatabaseHelpers, IArtistUpdaterRepository artistGenreUpdater,
            ISimilarAlbums similarAlbums, IExtendedLogging extendedLogging) : base(connection, log, extendedLogging)
        {
            _updateDetailRepository = updateDetailRepository;
            _artistDatabaseHelpers = artistDatabaseHelpers;
            _artistGenreUpdater = artistGenreUpdater;
            this.similarAlbums = similarAlbums;
            log.SetClassName("AlbumViewRepository");
        }

        /// <summary>
        /// newPath goes through DbHelpers.QuotedArg, and albumId is written in as a number. If the
        /// id does not exist, no rows change.
        /// </summary>
        public void UpdateAlbumPicturePath(int albumId, string newPath)
        {
            string sql =
                $"UPDATE tblAlbums SET tblAlbums.AlbumPicturePath={DbHelpers.QuotedArg(newPath)} WHERE tblAlbums.Album_ID={albumId}";
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Writes a path supplied by the caller. The overload UpdateAlbumPath(int) instead works
        /// out the path from the album's tracks.
        /// </summary>
        public void UpdateAlbumPath(int albumId, string newPath)
        {
            string sql = $"update tblalbums set albumpath={DbHelpers.QuotedArg(newPath)} where album_id={albumId}";
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Loads every track of the album together with the active user's rating and favourite
        /// flag. The inner join drops any track that has no tblRating row for that user.
        /// </summary>
        public List<HeliumTrack> GetTracksForAlbum(int albumId)
        {
            // GetTrackFromReader reads these columns by position, so their order must stay fixed.
            // GetSubtracksForFile repeats the same list, so any change must be made in both
            // places.
            string commandText = "SELECT tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, " +
                                 "tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, tblDetail.filesize, " +
                                 "tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, " +
                                 "tblDetail.total_cds, tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, tblDetail.tempo, tblDetail.mood, tblDetail.preference, " +
                                 "tblDetail.situation, tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, tblDetail.ItemType, ";
            commandText += "tblDetail.comment, tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, tblDetail.produced, " +
                           "tblDetail.publisher, tblDetail.relyear, tblDetail.software_settings, tblDetail.lyricist, tblDetail.AlbumSubtitle, ";

            commandText += "tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, tblDetail.org_lyricist, " +
                           "tblDetail.orgyear, tblDetail.pics, tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, ";
            commandText += "tblDetail.songoffset, tblDetail.ParentCurrentTrack, tblDetail.HasMultipleComments, tblDetail.releasetype, tblDetail.Quality, " +
                           "tblDetail.PartOfSeries, tblDetail.AlbumArtist, tblDetail.grouping, ";
            commandText += "tblDetail.catalog_id, tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, tblDetail.LastPlayed, tblDetail.TotalArtists, " +
                           "tblDetail.FileOwner, tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, tblDetail.album_gain, ";
            commandText += "tblDetail.custom1, tblDetail.custom2, " +
                           "tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, " +
                           "tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified " +
                           $"FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblDetail.Album_id = {albumId}) " +
                           $"AND (tblRating.User_ID={HeliumGlobal.Instance.ActiveUserId}) ORDER BY tblDetail.current_cd, tblDetail.ParentCurrentTrack, tblDetail.current_track";
            List<HeliumTrack> tracks = new List<HeliumTrack>();
            // A running index passed to GetTrackFromReader: 0 for the first row, 1 for the second,
            // and so on, in SQL row order.
            int index = 0;
            using (DbDataReader reader = ExecuteReader(commandText))
            {
                while (reader.Read())
                {
                    HeliumTrack track = ReaderHelpers.GetTrackFromReader(reader, index++);
                    tracks.Add(track);
                }
            }

            // Sorts again in memory by CD, parent track and track, using the values on the model.
            // OrderBy is stable, so rows with equal keys keep their SQL order.
            return tracks.OrderBy(x => x.CurrentCd).ThenBy(x => x.ParentCurrentTrack).ThenBy(x => x.CurrentTrack).ToList();
        }

        /// <summary>
        /// Maps one row from the GetAlbums or GetAlbumsAll select by column position, 0 to 21, so
        /// those selects must keep this column order.
        /// </summary>
        public HeliumAlbum GetAlbumFromReader(DbDataReader reader)
        {
            HeliumAlbum album = new HeliumAlbum();
            album.AlbumId = DbHelpers.GetDbInt(reader, 0);
            // Interning makes every album with the same name, artist or label share a single
            // string instance.
            album.AlbumName = string.Intern(DbHelpers.GetDbString(reader, 1));
            album.AlbumSortOrder = DbHelpers.GetDbString(reader, 2);
            album.AlbumSubtitle = DbHelpers.GetDbString(reader, 3);
            album.AlbumArtist = string.Intern(DbHelpers.GetDbString(reader, 4));
            album.AlbumPicturePath = DbHelpers.GetDbString(reader, 5);
            album.AlbumLabel = string.Intern(DbHelpers.GetDbString(reader, 6));
            album.TotalItems = DbHelpers.GetDbInt(reader, 7);
            album.TotalLength = DbHelpers.GetDbInt(reader, 8);
            album.TotalSize = DbHelpers.GetDbInt(reader, 9);
            album.ReleaseType = (byte)DbHelpers.GetDbByte(reader, 10);
            album.ReleaseYear = DbHelpers.GetDbInt(reader, 11);
            album.PartOfSeries = DbHelpers.GetDbString(reader, 12);
            album.TotalCds = DbHelpers.GetDbInt(reader, 13);
            album.ArtistSortOrder = DbHelpers.GetDbString(reader, 14);
            album.AlbumPath = DbHelpers.GetDbString(reader, 15);
            album.AddedDate = DbHelpers.GetDbDateTime(reader, 16);
            album.AlbumVersion = DbHelpers.GetDbString(reader, 17);
            album.RecordingYear = DbHelpers.GetDbInt(reader, 18);
            album.Rating = (byte)DbHelpers.GetDbByte(reader, 19);
            // Only the value 1 counts as favourite, and IsVA follows the same rule.
            // SetAlbumFavourite writes either 1 or NULL, and any value other than 1 gives false.
            int fav = DbHelpers.GetDbInt(reader, 20);
            album.IsFavourite = fav == 1;
            album.IsVA = DbHelpers.GetDbInt(reader, 21) == 1;

            // When no picture is stored, falls back to no-album.jpg under the application base
            // directory. The ImagesDark folder is used when the light theme is on, and Images
            // otherwise. For example, base directory C:\App with the light theme gives
            // C:\App\ImagesDark\no-album.jpg.
            if (string.IsNullOrEmpty(album.AlbumPicturePath))
            {
                string picPath = "Images";
                if (HeliumGlobal.Instance.UseLightTheme)
                    picPath = "ImagesDark";

                string absPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, picPath);
                absPath = Path.Combine(absPath, "no-album.jpg");
                album.AlbumPicturePath = absPath;
            }

            // An empty sort order falls back to the album name, so the album sorts by its name.
            if (string.IsNullOrEmpty(album.AlbumSortOrder))
                album.AlbumSortOrder = album.AlbumName;
            return album;
        }

        /// <summary>
        /// filter is a raw SQL condition. It is sent to GenerateFrom with the select template
        /// appended, where {0} marks the FROM slot and {1} the WHERE slot, and the result becomes
        /// the FROM clause. For the WHERE clause, the filter first goes through
        /// FixBackslashForMySql. The result is a HashSet, although DISTINCT already removes
        /// repeats.
        /// </summary>
        public HashSet<int> GetFilteredAlbumIds(string filter)
        {
            var gen = new FromGenerator.FromGenerator(Log, false);
            var from = gen.GenerateFrom(filter +
                                        " SELECT DISTINCT tblAlbums.Album_ID FROM {0} WHERE {1}", "");

            string sql =
                $"SELECT DISTINCT tblAlbums.Album_ID FROM {from} WHERE {DbHelpers.FixBackslashForMySql(filter, false)}";

            HashSet<int> retval = new HashSet<int>();
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    retval.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }
            return retval;
        }

        /// <summary>
        /// Works like GetFilteredAlbumIds, except that sqlArg goes into the WHERE clause unchanged
        /// and the result is a list. It also reads through its own connection from GetConnection,
        /// which the using block disposes once reading ends.
        /// </summary>
        public List<int> GetAlbumIds(string sqlArg)
        {
            var gen = new FromGenerator.FromGenerator(Log, false);
            var from = gen.GenerateFrom(sqlArg +
                                        " SELECT DISTINCT tblAlbums.Album_ID FROM {0} WHERE {1}", "");

            string sql =
                $"SELECT DISTINCT tblAlbums.Album_ID FROM {from} WHERE {sqlArg}";

            List<int> retval = new List<int>();
            using (var con = GetConnection)
            {
                using (DbDataReader reader = ExecuteReader(sql, con))
                {
                    while (reader.Read())
                    {
                        retval.Add(DbHelpers.GetDbInt(reader, 0));
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Finds albums that have at least one track credited to the artist through
        /// tblArtist_x_Detail. Tracks whose Album column is an empty string are excluded.
        /// </summary>
        public List<int> GetAlbumsFromArtist(int artistId)
        {
            string commandText = "SELECT DISTINCT tblDetail.Album_ID FROM tblDetail INNER JOIN tblArtist_x_Detail ON " +
                                 $"tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID WHERE (tblArtist_x_Detail.Artist_ID = {artistId}) AND (tblDetail.Album <> '') ";


            List<int> retval = new List<int>();
            using (DbDataReader reader = ExecuteReader(commandText))
            {
                while (reader.Read())
                {
                    var albumid = DbHelpers.GetDbInt(reader, 0);
                    retval.Add(albumid);
                }
            }

            return retval;
        }

        /// <summary>
        /// Matches the track-level tblDetail.AlbumArtist exactly. GetAlbumsByAlbumArtist, by
        /// contrast, reads tblAlbums. Tracks with an empty Album are excluded here as well.
        /// </summary>
        public List<int> GetAlbumsFromArtistByName(string albumArtist)
        {
            string commandText = "SELECT DISTINCT tblDetail.Album_ID FROM tblDetail WHERE (tblDetail.AlbumArtist = " +
                                 $"{DbHelpers.QuotedArg(albumArtist)}) AND (tblDetail.Album <> '') ";


            List<int> retval = new List<int>();
            using (DbDataReader reader = ExecuteReader(commandText))
            {
                while (reader.Read())
                {
                    var albumid = DbHelpers.GetDbInt(reader, 0);
                    retval.Add(albumid);
                }
            }

            return retval;
        }

        /// <summary>
        /// Unlike the two artist lookups, this one does not exclude tracks whose Album is empty.
        /// </summary>
        public List<int> GetAlbumsFromLabel(int labelId)
        {
            string commandText = "SELECT DISTINCT tblDetail.Album_ID FROM tblDetail INNER JOIN tblLabels_x_Detail ON tblDetail.Detail_ID = " +
                                 "tblLabels_x_Detail.Detail_ID WHERE (tblLabels_x_Detail.Label_ID = " +
                                 $"{labelId})";

            List<int> retval = new List<int>();
            using (DbDataReader reader = ExecuteReader(commandText))
            {
                while (reader.Read())
                {
                    var albumid = DbHelpers.GetDbInt(reader, 0);
                    retval.Add(albumid);
                }
            }

            return retval;
        }

        /// <summary>
        /// inStatement goes inside IN ( ), so it must be a non-empty list of ids or a subquery. arg
        /// is ANDed on as raw SQL. The rating join has no user condition of its own, so any
        /// per-user limit has to come from arg.
        /// </summary>
        public List<HeliumAlbum> GetAlbums(string inStatement, string arg)
        {
            Log.Debug("GetAlbums");
            // These columns must stay in the order GetAlbumFromReader reads them; GetAlbumsAll
            // uses the same list.
            var sql =
                "SELECT tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumSortorder, tblAlbums.AlbumSubtitle, tblAlbums.AlbumArtist, " +
                "tblAlbums.AlbumPicturePath, tblAlbums.AlbumLabel, tblAlbums.TotalItems, " +
                " tblAlbums.TotalLength, tblAlbums.TotalSize, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.PartOfSeries, tblAlbums.TotalCDs, " +
                "tblAlbums.ArtistSortOrder, tblAlbums.AlbumPath, tblAlbums.AddedDate, tblAlbums.albumversion, tblAlbums.RecYear, tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.IsVa " +
                $"FROM tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID WHERE (tblAlbums.Album_ID IN ({inStatement})) AND ({arg})";

            List<HeliumAlbum> retval = new List<HeliumAlbum>();
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    retval.Add(GetAlbumFromReader(reader));
                }
            }
            return retval;
        }

        /// <summary>
        /// Loads every album that has a rating row for the active user. Albums without such a row
        /// are dropped by the inner join.
        /// </summary>
        public List<HeliumAlbum> GetAlbumsAll()
        {
            List<HeliumAlbum> retval = new List<HeliumAlbum>();
            string sql =
                "SELECT tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumSortorder, tblAlbums.AlbumSubtitle, tblAlbums.AlbumArtist, " +
                "tblAlbums.AlbumPicturePath, tblAlbums.AlbumLabel, tblAlbums.TotalItems, " +
                " tblAlbums.TotalLength, tblAlbums.TotalSize, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.PartOfSeries, tblAlbums.TotalCDs, " +
                "tblAlbums.ArtistSortOrder, tblAlbums.AlbumPath, tblAlbums.AddedDate, tblAlbums.albumversion, tblAlbums.RecYear, tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.IsVa " +
                $"FROM tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID WHERE tblAlbumRating.user_id={HeliumGlobal.Instance.ActiveUserId}";

            // Reads through a separate connection from GetConnection, which is disposed after the
            // reader.
            using (var con = GetConnection)
            {
                using (DbDataReader reader = ExecuteReader(sql, con))
                {
                    while (reader.Read())
                    {
                        retval.Add(GetAlbumFromReader(reader));
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Returns the album's files in CD and track order, each paired with its detail id. When
        /// existCheck is true, files that are not on disk are skipped, so the list can hold fewer
        /// items than the album has tracks.
        /// </summary>
        public IMFileList GetFileListForAlbum(int albumId, bool existCheck)
        {
            string commandText = "SELECT detail_id, path, filename FROM tblDetail WHERE album_id=" +
                                 $"{albumId} ORDER BY tblDetail.current_cd, tblDetail.current_track";
            IMFileList tempList = new IMFileList();
            using (DbDataReader reader = ExecuteReader(commandText))
            {
                while (reader.Read())
                {
                    // A backslash is added to the path only when it lacks one. For example,
                    // C:\Music and a.mp3 give C:\Music\a.mp3.
                    string fullPath = FileSystemHelper.IncludeTrailingBackslash(DbHelpers.GetDbString(reader, 1)) + DbHelpers.GetDbString(reader, 2);
                    if (existCheck)
                    {
                        if (File.Exists(fullPath))
                            tempList.AddItem(fullPath, DbHelpers.GetDbInt(reader, 0), true);
                    }
                    else
                        tempList.AddItem(fullPath, DbHelpers.GetDbInt(reader, 0), true);
                }
            }
            return tempList;
        }

        /// <summary>
        /// Loads the tracks whose parent_detail_id is the given detail id, with the active user's
        /// rating. It uses the same column list as GetTracksForAlbum. Order comes from SQL alone,
        /// with no second sort in memory, and the index starts again at 0.
        /// </summary>
        public List<HeliumTrack> GetSubtracksForFile(int parentDetailId)
        {
            string commandText = "SELECT tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, " +
                                 "tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, tblDetail.filesize, " +
                                 "tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, " +
                                 "tblDetail.total_cds, tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, tblDetail.tempo, tblDetail.mood, tblDetail.preference, " +
                                 "tblDetail.situation, tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, tblDetail.ItemType, ";
            commandText += "tblDetail.comment, tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, tblDetail.produced, " +
                           "tblDetail.publisher, tblDetail.relyear, tblDetail.software_settings, tblDetail.lyricist, tblDetail.AlbumSubtitle, ";

            commandText += "tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, tblDetail.org_lyricist, " +
                           "tblDetail.orgyear, tblDetail.pics, tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, ";
            commandText += "tblDetail.songoffset, tblDetail.ParentCurrentTrack, tblDetail.HasMultipleComments, tblDetail.releasetype, tblDetail.Quality, " +
                           "tblDetail.PartOfSeries, tblDetail.AlbumArtist, tblDetail.grouping, ";
            commandText += "tblDetail.catalog_id, tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, tblDetail.LastPlayed, tblDetail.TotalArtists, " +
                           "tblDetail.FileOwner, tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, tblDetail.album_gain, ";
            commandText += "tblDetail.custom1, tblDetail.custom2, " +
                           "tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, " +
                           "tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified " +
                           $"FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblDetail.parent_detail_id = {parentDetailId}) " +
                           $"AND (tblRating.User_ID={HeliumGlobal.Instance.ActiveUserId}) ORDER BY tblDetail.current_cd, tblDetail.current_track ";
            List<HeliumTrack> tracks = new List<HeliumTrack>();
            int index = 0;
            using (DbDataReader reader = ExecuteReader(commandText))
            {
                while (reader.Read())
                {
                    HeliumTrack track = ReaderHelpers.GetTrackFromReader(reader, index++);
                    tracks.Add(track);
                }
            }
            return tracks;
        }

        /// <summary>
        /// Runs a query every time the property is read. Each distinct stored value except 255
        /// becomes an entry whose name is the enum member's ToString. A value with no named member
        /// shows as its number. There is no ORDER BY, so entries come in database order.
        /// </summary>
        public List<AlbumReleaseType> ReleaseTypes
        {
            get
            {
                var sql =
                    "SELECT DISTINCT ReleaseType FROM tblAlbums";
                var retval = new List<AlbumReleaseType>();
                using (DbDataReader reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        var releaseType = DbHelpers.GetDbInt(reader, 0);
                        if (releaseType != 255)
                        {
                            var rt = (ZalreLia.Abstractions.Types.ReleaseTypes)((byte)releaseType);
                            retval.Add(new AlbumReleaseType()
                            {
                                DisplayName = rt.ToString(),
                                Id = releaseType
                            });
                        }
                    }
                }
                return retval;
            }
        }

        /// <summary>
        /// Runs a query every time the property is read. Years come newest first, and values of 0
        /// or less are dropped.
        /// </summary>
        public List<AlbumReleaseYear> Years
        {
            get
            {
                var sql =
                    "SELECT DISTINCT ReleaseYear FROM tblAlbums ORDER BY ReleaseYear DESC";
                var retval = new List<AlbumReleaseYear>();
                using (DbDataReader reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        var releaseYear = DbHelpers.GetDbInt(reader, 0);
                        if (releaseYear > 0)
                            retval.Add(new AlbumReleaseYear()
                            {
                                DisplayName = releaseYear.ToString(),
                                Id = releaseYear
                            });
                    }
                }
                return retval;
            }
        }

        /// <summary>
        /// Only the album's id is used. filterAlbums is passed through unchanged, and the result is
        /// turned into a list.
        /// </summary>
        public List<int> GetSuggestedAlbums(HeliumAlbum album, HashSet<int> filterAlbums)
        {
            return similarAlbums.GetSimilarAlbums(album.AlbumId, filterAlbums).ToList();
        }

        /// <summary>
        /// Clearing the flag writes NULL, not 0. Only the active user's row is updated, so if that
        /// user has no tblAlbumRating row for the album, nothing changes.
        /// </summary>
        public void SetAlbumFavourite(int albumId, bool isFavourite)
        {
            string yn = "1";
            if (!isFavourite)
                yn = "NULL";

            string sql =
                $"UPDATE tblAlbumRating SET isfavourite={yn} WHERE album_id={albumId} AND user_id={HeliumGlobal.Instance.ActiveUserId}";

            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Collects the affected artists first, while the album's tblDetail rows still exist. It
        /// then deletes the tracks, then the album row, and finally awaits the artist table update.
        /// The tracks argument supplies the detail ids; this method does not read them from the
        /// database.
        /// </summary>
        public async Task DeleteAlbum(int albumId, List<HeliumTrack> tracks)
        {
            _artistDatabaseHelpers.ClearData();
            foreach (HeliumTrack trk in tracks)
            {
                _updateDetailRepository.UpdateAffectedArtists(trk.DetailId);
            }

            // Copies the names into this repository's own list, so AffectedArtists does not depend
            // on the helper's list afterwards.
            affectedArtists.Clear();
            foreach (string artist in _artistDatabaseHelpers.AffectedArtistsList)
            {
                affectedArtists.Add(artist);
            }

            string sql = $"DELETE FROM tblDetail WHERE album_id={albumId}";
            ExecuteNonQuery(sql);

            sql = $"DELETE FROM tblAlbums WHERE album_id={albumId}";
            ExecuteNonQuery(sql);

            // Runs only after both deletes have finished.
            await _artistGenreUpdater.UpdateArtistTable(null, false);
        }

        /// <summary>
        /// Looks up an album whose AlbumName is empty. There is no ORDER BY, so if several match,
        /// which id comes back is not fixed.
        /// </summary>
        public int GetEmptyAlbumid()
        {
            var sql = "SELECT album_id FROM tblAlbums WHERE AlbumName=''";
            return ExecuteScalarInt(sql);
        }

        /// <summary>
        /// Return a list of album ids where the title appears
        /// </summary>
        public List<int> GetAlbumsWhereTitleAppears(string title, string artist, string remix)
        {
            List<int> ids = new List<int>();
            // Artist and remix must match exactly, while title matches as a prefix: "Song" also
            // finds "Song (Live)". A % or _ inside the title acts as a LIKE wildcard.
            string commandText =
                $"SELECT DISTINCT album_id FROM tblDetail WHERE artist={DbHelpers.QuotedArg(artist)} AND title LIKE {DbHelpers.QuotedArg(title + "%")} AND remix={DbHelpers.QuotedArg(remix)}";
            using (var reader = ExecuteReader(commandText))
            {
                while (reader.Read())
                {
                    ids.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }

            return ids;
        }

        /// <summary>
        /// Returns the label names of all the album's tracks, alphabetically. DISTINCT removes
        /// repeats, and empty names are dropped after reading.
        /// </summary>
        public List<string> LabelsForAlbum(int albumId)
        {
            List<string> retval = new List<string>();
            string sql =
                "SELECT DISTINCT tblLabels.LabelName FROM tblLabels INNER JOIN tblLabels_x_Detail ON " +
                "tblLabels_x_Detail.Label_id = tblLabels.Label_id INNER JOIN tblDetail ON " +
                $"tblDetail.Detail_id = tblLabels_x_Detail.Detail_id WHERE tblDetail.Album_id={albumId} ORDER BY tblLabels.LabelName ";
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    string label = DbHelpers.GetDbString(reader, 0);
                    if (!string.IsNullOrEmpty(label))
                        retval.Add(label);
                }
            }

            return retval;
        }

        /// <summary>
        /// Finds albums whose name, subtitle, artist or version contains expr anywhere. The global
        /// filter text is appended to the template given to GenerateFrom, the same way the filter
        /// is in GetFilteredAlbumIds. In the actual WHERE clause it is ANDed on only when it is
        /// set.
        /// </summary>
        public List<int> GetAlbumIdsFromSearch(string expr)
        {
            List<int> retval = new List<int>();
            var gen = new FromGenerator.FromGenerator(Log, false);
            var from = gen.GenerateFrom(
                "SELECT DISTINCT tblAlbums.album_id FROM {0} WHERE " +
                "(tblAlbums.AlbumName LIKE {1} OR tblAlbums.AlbumSubtitle LIKE {1} OR tblAlbums.AlbumArtist LIKE {1} OR tblAlbums.AlbumVersion LIKE {1}) {2} " +
                HeliumGlobal.Instance.GlobalFilter, "");
            string gf = string.Empty;
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                gf = $" AND ({HeliumGlobal.Instance.GlobalFilter}) ";

            // For example, expr "blue" becomes '%blue%' for each of the four columns, quoted by
            // QuotedArg.
            string sql =
                $"SELECT DISTINCT tblAlbums.album_id FROM {from} WHERE (tblAlbums.AlbumName LIKE {DbHelpers.QuotedArg("%" + expr + "%")} OR " +
                $"tblAlbums.AlbumSubtitle LIKE {DbHelpers.QuotedArg("%" + expr + "%")} OR tblAlbums.AlbumArtist LIKE {DbHelpers.QuotedArg("%" + expr + "%")} OR tblAlbums.AlbumVersion LIKE {DbHelpers.QuotedArg("%" + expr + "%")}) {gf}";


            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    retval.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }

            return retval;
        }

        /// <summary>
        /// Counts the active user's plays of the album's tracks by calendar year: one history row
        /// is one play. Tag and Name hold the year, and Value holds the count. For MySQL the query
        /// uses YEAR() and groups by the alias dp; otherwise it uses DatePart. Row order is left to
        /// the database.
        /// </summary>
        public List<TextItem> GetAlbumsOverallStatistics(HeliumAlbum album)
        {
            List<TextItem> retval = new List<TextItem>();
            string commandText =
            $"select DatePart(year, tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) FROM tblAlbums INNER JOIN " +
            $"tblDetail ON tblDetail.album_id = tblalbums.album_id INNER JOIN " +
            $"tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblalbums.album_id={album.AlbumId} and tblhistory.user_id={HeliumGlobal.Instance.ActiveUserId} GROUP BY DatePart(year, tblhistory.PlayedDate)";
            if (this.Connection.DatabaseType == DatabaseTypes.MySQL)
                commandText = $"select YEAR(tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) FROM tblAlbums INNER JOIN " +
                              $"tblDetail ON tblDetail.album_id = tblalbums.album_id INNER JOIN " +
                              $"tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblalbums.album_id={album.AlbumId} and tblhistory.user_id={HeliumGlobal.Instance.ActiveUserId} GROUP BY dp";

            using (DbDataReader reader = ExecuteReader(commandText))
            {
                while (reader.Read())
                {
                    retval.Add(new TextItem()
                    {
                        Tag = DbHelpers.GetDbInt(reader, 0),
                        Value = DbHelpers.GetDbInt(reader, 1),
                        Name = DbHelpers.GetDbInt(reader, 0).ToString()
                    });
                }
            }

            return retval;
        }

        public List<int> GetAlbumsForGenre(int genreId)
        {
            List<int> retval = new List<int>();
            // Includes an album if any of its tracks is linked to the genre, but only if the album
            // also has a tblAlbumRating row for the active user.
            string commandText =
            $"select distinct tblalbums.album_id from tblalbumrating inner join tblalbums on tblalbums.album_id=tblalbumrating.album_id inner " +
            $"join tbldetail on tbldetail.album_id = tblalbums.album_id inner join tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id " +
            $"where tblgenre_x_detail.Genre_ID = {genreId} and tblalbumrating.user_id={HeliumGlobal.Instance.ActiveUserId} ";

            using (DbDataReader reader = ExecuteReader(commandText))
            {
                while (reader.Read())
                {
                    retval.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }
            return retval;
        }

        public List<int> GetAlbumsForGenreStyle(int styleId)
        {
            List<int> retval = new List<int>();
            // Style 0 selects genres whose genre_style_id is NULL, because "= 0" would never match
            // NULL. For example, 0 gives "genre_style_id  IS NULL", and 5 gives "genre_style_id
            // =5".
            string col = styleId == 0 ? " IS NULL" : "=" + styleId;

            string commandText =
                $"select distinct tblalbums.album_id from tblalbumrating inner join tblalbums on tblalbums.album_id=tblalbumrating.album_id inner " +
                $"join tbldetail on tbldetail.album_id = tblalbums.album_id inner join tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id " +
                $"inner join tblGenres on tblgenres.genre_id = tblGenre_x_Detail.genre_id where tblgenres.genre_style_id {col} and tblalbumrating.user_id={HeliumGlobal.Instance.ActiveUserId} ";

            using (DbDataReader reader = ExecuteReader(commandText))
            {
                while (reader.Read())
                {
                    retval.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }
            return retval;
        }

        public List<int> GetAlbumsFromYear(int year)
        {
            List<int> retval = new List<int>();
            // Matches the album's own ReleaseYear, again only for albums with a rating row for the
            // active user.
            string commandText =
                $"select distinct tblalbums.album_id from tblalbumrating inner join tblalbums on tblalbums.album_id=tblalbumrating.album_id where tblalbums.releaseyear={year} and tblalbumrating.user_id={HeliumGlobal.Instance.ActiveUserId} ";

            using (DbDataReader reader = ExecuteReader(commandText))
            {
                while (reader.Read())
                {
                    retval.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }
            return retval;
        }

        /// <summary>
        /// Sets the album path to the largest tblDetail.path among its tracks, compared as strings,
        /// and returns that path. For example, D:\A\CD1 and D:\A\CD2 give D:\A\CD2. MAX returns a
        /// single row, so only the first read is used.
        /// </summary>
        public string UpdateAlbumPath(int id)
        {
            string path = string.Empty;

            string commandText =
                $"select Max(tblDetail.path) from tbldetail where album_id={id}";
            using (DbDataReader reader = ExecuteReader(commandText))
            {
                while (reader.Read())
                {
                    path = DbHelpers.GetDbString(reader, 0);
                    break;
                }
            }
            commandText = $"update tblalbums set albumpath={DbHelpers.QuotedArg(path)} where album_id={id}";
            ExecuteNonQuery(commandText);
            return path;
        }

        public BackgroundPictureOptions GetBackgroundPictureOptions(int id)
        {
            string sql = $"select picturesettings FROM tblalbums where album_id={id}";
            // The settings are stored as JSON in tblAlbums.picturesettings. When nothing is
            // stored, the global background blur, opacity and picture mode are used instead.
            string options = ExecuteScalarAsString(sql);

            if (string.IsNullOrEmpty(options))
                return new BackgroundPictureOptions()
                {
                    Blur = HeliumGlobal.Instance.BackgroundBlur,
                    Opacity = (double)HeliumGlobal.Instance.BackgroundOpacity.Value,
                    PictureOptions = HeliumGlobal.Instance.BackgroundPictureMode
                };
            // Must read the same format that SaveBackgroundPictureOptions writes with
            // Newtonsoft.Json.
            return JsonConvert.DeserializeObject<BackgroundPictureOptions>(options);
        }

        public void SaveBackgroundPictureOptions(BackgroundPictureOptions options, int id)
        {
            // Replaces the whole stored JSON; it is not merged with the existing value.
            string jsonOptions = JsonConvert.SerializeObject(options);

            string sql = $"UPDATE tblAlbums SET picturesettings={DbHelpers.QuotedArg(jsonOptions)} WHERE album_id={id};";
            ExecuteNonQuery(sql);
        }

        public void UpdateAlbumArtists(string oldName, string newName)
        {
            // Renames the album artist on every matching album row. It also sets ArtistSortOrder
            // to the new name, which replaces any custom sort order.
            string sql =
                $"UPDATE tblAlbums SET AlbumArtist={DbHelpers.QuotedArg(newName)}, ArtistSortOrder={DbHelpers.QuotedArg(newName)} WHERE AlbumArtist={DbHelpers.QuotedArg(oldName)}";
            ExecuteNonQuery(sql);
        }

        public IEnumerable<int> GetAlbumsByAlbumArtist(string albumArtist)
        {
            List<int> retval = new List<int>();
            // Reads tblAlbums.AlbumArtist. GetAlbumsFromArtistByName reads the track rows instead.
            string sql = $"SELECT album_id FROM tblAlbums WHERE albumartist={DbHelpers.QuotedArg(albumArtist)}";
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    retval.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }
            return retval;
        }
    }
}
