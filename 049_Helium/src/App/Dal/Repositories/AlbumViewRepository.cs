/*
 * Reads and writes album data for the album views: track lists, album ids by artist, label, genre,
 * year, collection or search text, file lists, reviews, collection order, background picture
 * settings, ratings and listening statistics. Most query texts come from AlbumViewSqlRepository
 * for the current database type and run through the RepositoryBase helpers with DatabaseParameter
 * lists. Result rows are copied into lists or dictionaries before the connection and reader are
 * disposed. Some writes also update in-memory state: deleting an album copies affected artist
 * names into AffectedArtists, and reassigning album artists patches the artist, album and
 * album-artist mapper caches after the rows change. Some queries use HeliumGlobal's active user,
 * while ratings and statistics take the user id as an argument.
 */
using Helium.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.App.Dal.Helpers;
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Dal.SQL;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Types;
using Connection = Helium.Dal.Core.Connection;
using ISimilarAlbums = Helium.Abstractions.Interfaces.ISimilarAlbums;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Repositories
{
    /// <summary>
    /// Connection handling, command execution, logging, LikeCommand and FromGenerator come from
    /// RepositoryBase, and the constructor hands the connection-related dependencies straight to
    /// it.
    /// </summary>
    public class AlbumViewRepository : RepositoryBase, IAlbumViewDal
    {
        private readonly IUpdateDetailRepository _updateDetail;
        /// <summary>
        /// DeleteAlbum reads this helper's state: it clears the helper, asks _updateDetail about
        /// each track, then copies AffectedArtistsList. CreateNewArtists takes sort names from its
        /// NewArtistSortOrders by position.
        /// </summary>
        private readonly IArtistDatabaseHelpers _artistDatabaseHelpers;
        private readonly IArtistUpdaterRepository _artistUpdater;
        private readonly ISimilarAlbums _similarAlbums;
        /// <summary>
        /// UpdateAlbumArtistForAlbum changes these three caches in place so that in-memory lookups
        /// match the rows it has just written. The artist cache also turns artist ids into names
        /// when album artists are read.
        /// </summary>
        private readonly IHeliumArtistCache _artistCache;
        private readonly IHeliumAlbumCache _albumCache;
        private readonly IHeliumAlbumArtistMapperCache _albumArtistMapperCache;

        public AlbumViewRepository(IConnection connection,
            IImLog log,
            IUpdateDetailRepository updateDetailRepository,
            IArtistDatabaseHelpers artistDatabaseHelpers,
            IArtistUpdaterRepository artistGenreUpdater,
            ISimilarAlbums similarAlbums,
            IExtendedLogging extendedLogging,
            IHeliumArtistCache artistCache,
            IHeliumAlbumCache albumCache,
            IHeliumAlbumArtistMapperCache albumArtistMapperCache,
            IConnectionProps connectionProps,
            IFromGenerator fromGenerator) : base(connection, log, extendedLogging, connectionProps, fromGenerator)
        {
            _updateDetail = updateDetailRepository;
            _artistDatabaseHelpers = artistDatabaseHelpers;
            _artistUpdater = artistGenreUpdater;
            _similarAlbums = similarAlbums;
            _artistCache = artistCache;
            _albumCache = albumCache;
            _albumArtistMapperCache = albumArtistMapperCache;
            // Starts empty, so callers can read it before any album has been deleted.
            AffectedArtists = [];
        }

        /// <summary>
        /// Only DeleteAlbum writes this list. Each call clears it and copies in the helper's names,
        /// so it holds the result of the latest deletion only.
        /// </summary>
        public List<string> AffectedArtists { get; }

        /// <summary>
        /// With a connection given, the update runs on it and inside trans if one is passed, so
        /// callers can batch it with their own writes. With no connection, a fresh one is opened
        /// for this one statement.
        /// </summary>
        public void UpdateAlbumPicturePath(int albumId, string newPath, IDbConnection con = null, IDbTransaction trans = null)
        {
            var cmd = AlbumViewSqlRepository.UpdateAlbumPicture(Connection.DatabaseType);
            // Paths of 255 characters or more are cut to their first 254. A 300-character path is
            // stored as 254 characters, and a 254-character path is kept whole.
            if (newPath.Length >= 255)
            {
                newPath = newPath.Substring(0, 254);
            }

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@picturepath", newPath),
                new DatabaseParameter("@albumid", albumId)
            };

            if (con == null)
            {
                ExecNonQueryUsingNewConnection(cmd, param);
                return;
            }
            ExecuteNonQueryUsingSpecificCon(cmd, con, param, trans, false);
        }

        /// <summary>
        /// A null path is stored as an empty string. Longer paths are capped at 255 characters with
        /// a logged warning, so a 300-character path becomes its first 255 characters.
        /// </summary>
        public void UpdateAlbumPath(int albumId, string newPath)
        {
            var cmd = AlbumViewSqlRepository.UpdateAlbumPath(Connection.DatabaseType);

            // defensive: ensure string and enforce expected max storage length (255)
            var safePath = newPath ?? string.Empty;
            const int MaxPath = 255;
            if (safePath.Length > MaxPath)
            {
                Log.Warning($"UpdateAlbumPath: Path tool long ({safePath.Length} chars), truncating to {MaxPath}");
                safePath = safePath.Substring(0, MaxPath);
            }

            var param = new List<DatabaseParameter>
        {
            new DatabaseParameter("@newpath", safePath, MaxPath),
            new DatabaseParameter("@albumid", albumId)
        };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        /// <summary>
        /// Reads every track row for the album for the active user. The list is then sorted by
        /// disc, then parent track number, then track number.
        /// </summary>
        public async Task<List<HeliumTrack>> GetTracksForAlbumAsync(int albumId)
        {
            var res = new List<HeliumTrack>();

            var cmd = AlbumViewSqlRepository.GetTracksForAlbum(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@albumid", albumId),
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
            };

            // This running index follows the order in which rows arrive from the database, not the
            // order produced by the sort below.
            var iterator = 0;
            // The connection and the reader are both disposed when the block ends, so all rows are
            // copied into the list before that.
            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    var track = await ReaderHelpers.GetTrackFromReaderAsync(reader, iterator++);
                    res.Add(track);
                }
            }

            // LINQ OrderBy is stable, so rows equal on all three keys keep their database order.
            // Keys (2,0,1), (1,0,3), (1,0,1) come out as (1,0,1), (1,0,3), (2,0,1).
            res = res.OrderBy(x => x.CurrentCd).ThenBy(x => x.ParentCurrentTrack).ThenBy(x => x.CurrentTrack).ToList();
            return res;
        }

        /// <summary>
        /// sqlArg is raw SQL text that is used twice. First it is joined to a template whose {0}
        /// and {1} placeholders are left unfilled and passed to the FROM generator. Then it goes to
        /// the command builder again, together with the generated result. The query runs with no
        /// parameter list.
        /// </summary>
        public async Task<List<int>> GetAlbumIdsAsync(string sqlArg)
        {
            var sql = sqlArg + " SELECT DISTINCT tblAlbums.Album_ID FROM {0} WHERE {1}";
            var from = FromGenerator.GenerateFromExpression(sql);

            var cmd = AlbumViewSqlRepository.GetAlbumIdsDynamic(Connection.DatabaseType, from, sqlArg);

            var res = new List<int>();

            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con))
            {
                while (await reader.ReadAsync())
                {
                    // Column 0 of each row is read as the album id, and ids are kept in query
                    // order.
                    res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// Blocking twin of GetAlbumsFromArtistAsync. It uses the same query and reads column 0
        /// with the safe int helper.
        /// </summary>
        public List<int> GetAlbumsFromArtistSync(int artistId)
        {
            var cmd = AlbumViewSqlRepository.GetAlbumsFromArtist(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@artistid", artistId) };

            var res = new List<int>();
            using (var con = GetConnection)
            using (var reader = ExecuteReader(cmd, con, param))
            {
                while (reader.Read())
                {
                    res.Add(DbHelpers.GetDbIntSafe(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// Returns album ids in the order the query yields them. An artist with no albums gives an
        /// empty list.
        /// </summary>
        public async Task<List<int>> GetAlbumsFromArtistAsync(int artistId)
        {
            var cmd = AlbumViewSqlRepository.GetAlbumsFromArtist(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@artistid", artistId) };

            var res = new List<int>();
            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// Matches on the album-artist text instead of an artist id, with the name passed as a
        /// parameter.
        /// </summary>
        public async Task<List<int>> GetAlbumsFromArtistByNameAsync(string albumArtist)
        {
            var res = new List<int>();
            var cmd = AlbumViewSqlRepository.GetAlbumsFromArtistByName(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@albumartist", albumArtist) };
            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// Same read loop as the artist lookups, keyed by label id.
        /// </summary>
        public async Task<List<int>> GetAlbumsFromLabelAsync(int labelId)
        {
            var cmd = AlbumViewSqlRepository.GetAlbumsFromLabel(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@labelid", labelId) };

            var res = new List<int>();
            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// Builds full file paths from each row's directory (column 1) and file name (column 2),
        /// paired with the value in column 0. When existCheck is set, files not found on disk are
        /// dropped, which costs one File.Exists call per row.
        /// </summary>
        public async Task<IMFileList> GetFileListForAlbumAsync(int albumId, bool existCheck)
        {
            var cmd = AlbumViewSqlRepository.GetFileListForAlbum(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) };

            var res = new IMFileList();
            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    var directory = await DbHelpers.GetDbStringAsync(reader, 1);
                    // The directory goes through the trailing-backslash helper before the file
                    // name is appended.
                    var path = FileSystemHelper.IncludeTrailingBackslash(directory);
                    var filename = await DbHelpers.GetDbStringAsync(reader, 2);
                    var fileWithPath = path + filename;

                    // When existCheck is false, rows are kept even if the file is gone, so the
                    // list reflects the database only.
                    if (existCheck && !File.Exists(fileWithPath))
                    {
                        continue;
                    }

                    res.AddItem(fileWithPath, await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// Maps rows the same way as GetTracksForAlbumAsync, but keyed by the parent detail id. The
        /// rows stay in database order with no re-sort.
        /// </summary>
        public async Task<List<HeliumTrack>> GetSubtracksForFileAsync(int parentDetailId)
        {
            var cmd = AlbumViewSqlRepository.GetSubracksForAlbum(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@parentdetailid", parentDetailId),
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
            };

            var res = new List<HeliumTrack>();

            var iterator = 0;
            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    var track = await ReaderHelpers.GetTrackFromReaderAsync(reader, iterator++);
                    res.Add(track);
                }

                return res;
            }
        }

        /// <summary>
        /// Lists the release types the query returns, skips the Undefined value, and labels each by
        /// its enum member name.
        /// </summary>
        public async Task<List<AlbumReleaseType>> ReleaseTypesAsync()
        {
            var cmd = AlbumViewSqlRepository.GetReleaseTypes(Connection.DatabaseType);

            var res = new List<AlbumReleaseType>();
            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con))
            {
                while (await reader.ReadAsync())
                {
                    var releaseType = await DbHelpers.GetDbIntAsync(reader, 0);
                    if (releaseType != Convert.ToInt32(ZalreLia.Abstractions.Types.ReleaseTypes.Undefined))
                    {
                        // The int is narrowed with Convert.ToByte before the enum cast, so a
                        // stored value outside 0 to 255 throws. A value with no matching member
                        // shows its number as DisplayName.
                        var style = (ZalreLia.Abstractions.Types.ReleaseTypes)Convert.ToByte(releaseType);
                        var item = new AlbumReleaseType
                        {
                            DisplayName = style.ToString(),
                            Id = releaseType
                        };
                        res.Add(item);
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// Years of zero or below are left out, so 0 never shows up as a selectable year.
        /// </summary>
        public async Task<List<AlbumReleaseYear>> YearsAsync()
        {
            var cmd = AlbumViewSqlRepository.GetReleaseYears(Connection.DatabaseType);

            var res = new List<AlbumReleaseYear>();
            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con))
            {
                while (await reader.ReadAsync())
                {
                    var year = await DbHelpers.GetDbIntAsync(reader, 0);
                    if (year > 0)
                    {
                        var item = new AlbumReleaseYear { DisplayName = year.ToString(), Id = year };
                        res.Add(item);
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// Hands the album's id to the similar-albums service and copies the returned sequence into
        /// a new list.
        /// </summary>
        public List<int> GetSuggestedAlbums(HeliumAlbum albums)
        {
            return _similarAlbums.GetSimilarAlbums(albums.AlbumId).ToList();
        }

        /// <summary>
        /// Marking stores 1 and unmarking stores database NULL instead of 0, scoped by album and
        /// active user.
        /// </summary>
        public void SetAlbumFavourite(int albumId, bool isFavourite)
        {
            var cmd = AlbumViewSqlRepository.SetAlbumFavourite(Connection.DatabaseType);
            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@isfavourite", isFavourite ? 1 : DBNull.Value),
                new DatabaseParameter("@albumid", albumId),
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
            };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        /// <summary>
        /// Order matters here: affected artists are gathered first, then album tracks, the album
        /// row and the track detail rows are deleted, and the artist table update runs last after
        /// every delete.
        /// </summary>
        public async Task DeleteAlbum(int albumId, List<HeliumTrack> tracks)
        {
            // Reset first, so the list copied below holds only artists reached through this
            // deletion's tracks.
            _artistDatabaseHelpers.ClearData();
            // first: update the corresponding artists
            foreach (var track in tracks)
            {
                // Runs before any row is removed, while each track's detail id still refers to
                // stored rows. Tracks are handled one at a time in list order.
                await _updateDetail.UpdateAffectedArtistsAsync(track.DetailId);
            }

            // Replaced, not appended to, on every deletion.
            AffectedArtists.Clear();

            foreach (var item in _artistDatabaseHelpers.AffectedArtistsList)
            {
                AffectedArtists.Add(item);
            }

            await InternalDeleteAlbumTracks(albumId);

            await InternalDeleteAlbum(albumId);

            // Detail rows are removed in batches after the album rows. An empty track list skips
            // this step.
            await DeleteIdsForTracks(tracks);

            await _artistUpdater.UpdateArtistTable(null);
        }

        private async Task InternalDeleteAlbumTracks(int albumId)
        {
            var cmd = AlbumViewSqlRepository.DeleteAlbumTracks(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) };

            await ExecNonQueryAsync(cmd, param);
        }

        private async Task InternalDeleteAlbum(int albumId)
        {
            var cmd = AlbumViewSqlRepository.DeleteAlbum(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) };

            await ExecNonQueryAsync(cmd, param);
        }

        /// <summary>
        /// Deletes the tracks' detail rows in batches of 2500 ids. Each batch is joined into one
        /// comma-separated list inside the command text and run on a new connection. For 6000
        /// tracks the loop runs at i = 0, 2500 and 5000, sending 2500, 2500 and 1000 ids.
        /// </summary>
        private async Task DeleteIdsForTracks(List<HeliumTrack> tracks)
        {
            var i = 0;
            while (i < tracks.Count)
            {
                var ids = tracks.Skip(i).Take(2500).Select(x => x.DetailId).ToList();
                var cmd = AlbumViewSqlRepository.DeleteIdsForTracks(Connection.DatabaseType, string.Join(",", ids));

                await ExecNonQueryUsingNewConnectionAsync(cmd);

                i += 2500;
            }
        }

        public int GetEmptyAlbumid()
        {
            var cmd = AlbumViewSqlRepository.GetEmptyAlbumId(Connection.DatabaseType);

            // Runs with no parameters, and the base helper converts the scalar to an int.
            return ExecuteScalar<int>(cmd, null);
        }

        /// <summary>
        /// Only the title gets a trailing wildcard, so it matches as a prefix: "Blue" finds "Blue
        /// Monday". Artist and remix go in unchanged. The builder also receives the base class's
        /// LikeCommand for the comparison.
        /// </summary>
        public async Task<List<int>> GetAlbumsWhereTitleAppearsAsync(string title, string artist, string remix)
        {
            var res = new List<int>();
            var cmd = AlbumViewSqlRepository.GetAlbumWhereTitleAppears(Connection.DatabaseType, LikeCommand);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@artist", artist),
                new DatabaseParameter("@title", title + "%"),
                new DatabaseParameter("@remix", remix)
            };

            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// Null or empty label values are skipped, so an album with no label gives an empty list.
        /// </summary>
        public async Task<List<string>> LabelsForAlbumAsync(int albumId)
        {
            var res = new List<string>();
            var cmd = AlbumViewSqlRepository.GetLabelsForAlbum(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) };

            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    var label = await DbHelpers.GetDbStringAsync(reader, 0);
                    if (!string.IsNullOrEmpty(label))
                    {
                        res.Add(label);
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// The template is first built with blank arguments and a literal LIKE, only so the FROM
        /// generator can read it. The real query is then built from that FROM part, the quoted
        /// search term and the base LikeCommand.
        /// </summary>
        public async Task<List<int>> GetAlbumIdsFromSearchAsync(string expr)
        {
            var res = new List<int>();

            var from = FromGenerator.GenerateFromExpression(
                AlbumViewSqlConstants.SQL_GET_ALBUMS_MATCHING_EXPR_DYNAMIC("", "", "", "LIKE"), "");
            // The term is wrapped in % on both sides for a contains match, so "rock" becomes
            // %rock%. It is quoted into the SQL text itself, and the query runs with no parameter
            // list.
            var cmd = AlbumViewSqlConstants.SQL_GET_ALBUMS_MATCHING_EXPR_DYNAMIC(
                from, DbHelpers.QuotedArg("%" + expr + "%"), string.Empty, LikeCommand);

            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con))
            {
                while (await reader.ReadAsync())
                {
                    res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// Returns one TextItem per row: column 0 is both Tag and, as text, Name, and column 1 is
        /// Value.
        /// </summary>
        public async Task<List<TextItem>> GetAlbumsOverallStatisticsAsync(HeliumAlbum album)
        {
            var res = new List<TextItem>();

            var cmd = AlbumViewSqlRepository.GetOverallStatisticsForAlbum(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@albumid", album.AlbumId),
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
            };

            // An empty command text returns an empty list before any connection is opened.
            if (string.IsNullOrEmpty(cmd))
            {
                return res;
            }

            // Any failure while opening or reading is logged as a warning and not rethrown. Rows
            // added before the failure are still returned.
            try
            {
                using (var con = GetConnection)
                await using (var reader = await ExecuteReaderAsync(cmd, con, param))
                {
                    while (await reader.ReadAsync())
                    {
                        var rating = await DbHelpers.GetDbIntAsync(reader, 0);

                        res.Add(new TextItem
                        {
                            Tag = rating,
                            Value = await DbHelpers.GetDbIntAsync(reader, 1),
                            Name = rating.ToString()
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning("GetAlbumsOverallStatistics:\n" + ex.Message + "\nst:" + ex.StackTrace);
            }

            return res;
        }

        public async Task<List<int>> GetAlbumsForGenreAsync(int genreId)
        {
            var res = new List<int>();
            var cmd = AlbumViewSqlRepository.GetAlbumsForGenre(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@genreid", genreId),
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
            };

            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        public async Task<List<int>> GetAlbumsForGenreStyleAsync(int styleId)
        {
            var res = new List<int>();

            // Style 0 selects the IS NULL branch. Any other id is spliced into the SQL as text, so
            // 12 becomes "=12". Since styleId is an int, the spliced text holds only digits and a
            // sign.
            var genrePart = styleId == 0 ? " IS NULL" : "=" + styleId.ToString();

            var cmd = AlbumViewSqlRepository.GetAlbumsForGenreStyle(Connection.DatabaseType, genrePart);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
            };

            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// Same read loop as the genre lookup, filtered by release year for the active user.
        /// </summary>
        public async Task<List<int>> GetAlbumsFromYearAsync(int year)
        {
            var res = new List<int>();
            var cmd = AlbumViewSqlRepository.GetAlbumsForYear(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@releaseyear", year),
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
            };

            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// Reads the album's path from the database and writes it back through UpdateAlbumPath,
        /// which applies the null-to-empty and 255-character rules. The returned string is the
        /// value as read, before that trimming. The read and the write use separate connections.
        /// </summary>
        public async Task<string> UpdateAlbumPathAsync(int albumId)
        {
            var path = await InternalGetAlbumPath(albumId);

            UpdateAlbumPath(albumId, path);

            return path;
        }

        private async Task<string> InternalGetAlbumPath(int albumId)
        {
            var cmd = AlbumViewSqlRepository.GetAlbumPath(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) };

            // The base helper converts the single value from the path query to a string.
            return await ExecuteScalarAsync<string>(cmd, param);
        }

        /// <summary>
        /// Returns the picture settings stored as JSON for the album, or global defaults when
        /// nothing is stored.
        /// </summary>
        public BackgroundPictureOptions GetBackgroundPictureOptions(int id)
        {
            var cmd = AlbumViewSqlRepository.GetAlbumPictureOptions(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@albumid", id) };

            var dta = ExecuteScalarAsString(cmd, param);
            if (string.IsNullOrEmpty(dta))
            {
                // Defaults are read from HeliumGlobal at call time. Opacity falls back to 0.4 when
                // the global value is null.
                return new BackgroundPictureOptions
                {
                    Blur = HeliumGlobal.Instance.BackgroundBlur,
                    Opacity = HeliumGlobal.Instance.BackgroundOpacity ?? 0.4,
                    PictureOptions = HeliumGlobal.Instance.BackgroundPictureMode
                };
            }

            // Deserialised with default JsonSerializer options, like the write in
            // SaveBackgroundPictureOptions, so property names must stay the same on both sides.
            return JsonSerializer.Deserialize<BackgroundPictureOptions>(dta);
        }

        public void SaveBackgroundPictureOptions(BackgroundPictureOptions options, int id)
        {
            // The whole options object is stored as one JSON text, which
            // GetBackgroundPictureOptions reads back.
            var data = JsonSerializer.Serialize(options);

            var cmd = AlbumViewSqlRepository.UpdateAlbumPictureOptions(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@settings", data),
                new DatabaseParameter("@albumid", id)
            };

            using (GetConnection)
            {
                ExecNonQueryUsingNewConnection(cmd, param);
            }
        }

        /// <summary>
        /// The old name is the match value and the new name the replacement. Which rows change is
        /// decided by the SQL alone.
        /// </summary>
        public void UpdateAlbumArtists(string oldName, string newName)
        {
            var cmd = AlbumViewSqlRepository.UpdateAlbumArtists(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@newalbumartist", newName),
                new DatabaseParameter("@albumartist", oldName)
            };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        /// <summary>
        /// Same read loop as GetAlbumsFromArtistByNameAsync but through the album-artist query,
        /// returned as IEnumerable.
        /// </summary>
        public async Task<IEnumerable<int>> GetAlbumsByAlbumArtistAsync(string albumArtist)
        {
            var res = new List<int>();

            var cmd = AlbumViewSqlRepository.GetAlbumsByAlbumArtist(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@albumartist", albumArtist) };

            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        public async Task<Dictionary<int, string>> GetAlbumCollectionsAsync()
        {
            // Names are loaded first. The stored order is a separate single value holding a JSON
            // list of id and Order pairs.
            var tmpRes = await InternalGetAlbumCollections();

            var order = await InternalGetAlbumCollecionOrder();

            // With no stored order, the dictionary is returned exactly as read.
            if (!string.IsNullOrEmpty(order))
            {
                var orderedItems =
                    JsonSerializer.Deserialize<List<AlbumCollectionOrderItem>>(order).OrderBy(x => x.Order).ToList();

                var newDictionary = new Dictionary<int, string>();

                // Ids in the order list are inserted first, by ascending Order, and ids that no
                // longer exist are skipped. Collections missing from the list are appended after
                // them. Example: {1: A, 2: B, 3: C} with order [(3,0), (9,1), (1,2)] is inserted
                // as 3, 1, then 2, and 9 is ignored.
                foreach (var item in orderedItems)
                {
                    var key = item.Id;
                    if (tmpRes.TryGetValue(key, out var tmpresult))
                    {
                        newDictionary[key] = tmpresult;
                    }
                }

                foreach (var key in tmpRes.Keys)
                {
                    if (!newDictionary.ContainsKey(key))
                    {
                        newDictionary[key] = tmpRes[key];
                    }
                }

                tmpRes = newDictionary;
            }

            return tmpRes;
        }

        private async Task<Dictionary<int, string>> InternalGetAlbumCollections()
        {
            var res = new Dictionary<int, string>();

            var cmd = AlbumViewSqlRepository.GetAlbumsCollections(Connection.DatabaseType);

            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con))
            {
                while (await reader.ReadAsync())
                {
                    var id = await DbHelpers.GetDbIntAsync(reader, 0);
                    var name = await DbHelpers.GetDbStringAsync(reader, 1);

                    // The indexer is used instead of Add, so a repeated id replaces the earlier
                    // name instead of throwing.
                    res[id] = name;
                }

                return res;
            }
        }

        private async Task<string> InternalGetAlbumCollecionOrder()
        {
            var cmd = AlbumViewSqlRepository.GetAlbumsCollectionOrder(Connection.DatabaseType);

            return await ExecuteScalarAsync<string>(cmd);
        }

        /// <summary>
        /// Album ids in the collection, in query order.
        /// </summary>
        public async Task<List<int>> AlbumsFromCollectionAsync(int collectionId)
        {
            var res = new List<int>();
            var cmd = AlbumViewSqlRepository.GetAlbumsFromAlbumCollection(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@collectionid", collectionId) };
            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// Blocking twin of AlbumsFromCollectionAsync, using the same query and the plain int
        /// reader.
        /// </summary>
        public List<int> AlbumsFromCollectionSync(int collectionId)
        {
            var res = new List<int>();
            var cmd = AlbumViewSqlRepository.GetAlbumsFromAlbumCollection(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@collectionid", collectionId) };
            using (var con = GetConnection)
            using (var reader = ExecuteReader(cmd, con, param))
            {
                while (reader.Read())
                {
                    res.Add(DbHelpers.GetDbInt(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// Groups album ids by collection id. Column 0 is the album and column 1 the collection.
        /// Rows (10,1), (11,1), (10,2) give {1: [10, 11], 2: [10]}. Collections with no rows do not
        /// appear as keys.
        /// </summary>
        public async Task<Dictionary<int, List<int>>> AlbumCollectionMapAsync()
        {
            var res = new Dictionary<int, List<int>>();

            var cmd = AlbumViewSqlRepository.GetAlbumCollectionMap(Connection.DatabaseType);

            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con))
            {
                while (await reader.ReadAsync())
                {
                    var albumid = await DbHelpers.GetDbIntAsync(reader, 0);
                    var collectionId = await DbHelpers.GetDbIntAsync(reader, 1);

                    if (!res.TryGetValue(collectionId, out var albumIds))
                    {
                        res[collectionId] = new List<int> { albumid };
                    }
                    else
                    {
                        albumIds.Add(albumid);
                    }
                }

                return res;
            }
        }

        public void RemoveAlbumFromCollection(int collectionid, int albumId)
        {
            var cmd = AlbumViewSqlRepository.RemoveAlbumFromCollection(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@albumid", albumId),
                new DatabaseParameter("@collectionid", collectionid)
            };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        /// <summary>
        /// Returns false and logs a warning instead of inserting when the album id is not in
        /// tblAlbums. True means the insert command ran.
        /// </summary>
        public async Task<bool> AddAlbumToCollectionAsync(int collectionid, int albumId)
        {
            // defensive: ensure the album exists in `tblAlbums` before attempting insert
            if (!await AlbumExistsAsync(albumId))
            {
                Log.Warning($"AddAlbumToCollectionAsync: album {albumId} no longer exists — skipping insert into collection {collectionid}");
                return false;
            }

            var cmd = AlbumViewSqlRepository.AddAlbumToCollection(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@albumid", albumId),
                new DatabaseParameter("@collectionid", collectionid)
            };

            await ExecNonQueryAsync(cmd, param);
            return true;
        }

        private async Task<bool> AlbumExistsAsync(int albumId)
        {
            var param = new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) };
            // Counts matching rows with literal SQL instead of a builder query. Any count above
            // zero means the album exists.
            return (await ExecuteScalarAsIntAsync("SELECT COUNT(*) FROM tblAlbums WHERE Album_ID = @albumid", param)) > 0;
        }

        /// <summary>
        /// The collection is created first and its id is then looked up by name; the highest id
        /// with that name is the new one.
        /// </summary>
        public async Task<int> CreateNewAlbumCollectionAsync(string name)
        {
            await InternalCreateCollection(name);

            return await InternalGetCollectionIdByName(name);
        }

        private async Task InternalCreateCollection(string name)
        {
            var cmd = AlbumViewSqlRepository.CreateNewCollection(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@name", name) };

            await ExecNonQueryAsync(cmd, param);
        }

        private async Task<int> InternalGetCollectionIdByName(string name)
        {
            var cmd = AlbumViewSqlRepository.GetCollectionIdByName(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@name", name) };

            return await ExecuteScalarAsIntAsync(cmd, param);
        }

        public async Task DeleteAlbumCollectionAsync(int id)
        {
            var cmd = AlbumViewSqlRepository.DeleteCollectionById(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@id", id) };

            await ExecNonQueryAsync(cmd, param);
        }

        /// <summary>
        /// Renames by id. Nothing here checks whether another collection already has the new name.
        /// </summary>
        public async Task RenameAlbumCollectionAsync(int id, string newName)
        {
            var cmd = AlbumViewSqlRepository.RenameCollectionById(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@name", newName),
                new DatabaseParameter("@id", id)
            };

            await ExecNonQueryAsync(cmd, param);
        }

        /// <summary>
        /// Any exception from the read is caught and reported as an empty string, so a failed read
        /// looks the same as having no review.
        /// </summary>
        public string GetAlbumReview(int albumId)
        {
            var cmd = AlbumViewSqlRepository.GetAlbumReview(Connection.DatabaseType);
            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@albumid", albumId)
            };

            try
            {
                return ExecuteScalarAsString(cmd, param);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Null or empty text deletes the review; otherwise the current review decides between
        /// insert and update. GetAlbumReview returns empty both for a missing row and for a read
        /// error, and either case leads to an insert.
        /// </summary>
        public void UpdateAlbumReview(int albumId, string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                InternalDeleteAlbumReview(albumId);
                return;
            }

            var currentReview = GetAlbumReview(albumId);
            if (string.IsNullOrEmpty(currentReview))
            {
                InternalCreateAlbumReview(data, albumId);
                return;
            }

            InternalUpdateAlbumReview(data, albumId);
        }

        private void InternalCreateAlbumReview(string data, int albumId)
        {
            var cmd = AlbumViewSqlRepository.CreateAlbumReview(Connection.DatabaseType);
            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@albumid", albumId),
                new DatabaseParameter("@review", data)
            };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        private void InternalUpdateAlbumReview(string data, int albumId)
        {
            var cmd = AlbumViewSqlRepository.UpdateAlbumReview(Connection.DatabaseType);
            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@albumid", albumId),
                new DatabaseParameter("@review", data)
            };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        private void InternalDeleteAlbumReview(int albumId)
        {
            var cmd = AlbumViewSqlRepository.DeleteAlbumReview(Connection.DatabaseType);
            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@albumid", albumId)
            };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        /// <summary>
        /// The HashSet collapses duplicate ids and gives fast membership tests.
        /// </summary>
        public async Task<HashSet<int>> GetAlbumReviewIdsAsync()
        {
            var cmd = AlbumViewSqlRepository.GetAllAlbumReviewsIds(Connection.DatabaseType);

            var res = new HashSet<int>();

            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con))
            {
                while (await reader.ReadAsync())
                {
                    res.Add(await DbHelpers.GetDbIntAsync(reader, 0));
                }

                return res;
            }
        }

        /// <summary>
        /// HideAlbum and ShowAlbum both pass the album id together with the active user's id.
        /// </summary>
        public void HideAlbum(int albumId)
        {
            var cmd = AlbumViewSqlRepository.HideAlbum(Connection.DatabaseType);
            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@albumid", albumId),
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
            };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        public void ShowAlbum(int albumId)
        {
            var cmd = AlbumViewSqlRepository.ShowAlbum(Connection.DatabaseType);
            var param = new List<DatabaseParameter>
       {
           new DatabaseParameter("@albumid", albumId),
           new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
       };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        public async Task ChangeAlbumArtistSortOrderAsync(int albumId, string sortOrder)
        {
            var cmd = AlbumViewSqlRepository.ChangeAlbumSortOrder(Connection.DatabaseType);

            // sortOrder is passed as given, with no trimming or null handling here.
            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@sortorder", sortOrder),
                new DatabaseParameter("@albumid", albumId),
            };

            await ExecNonQueryAsync(cmd, param);
        }

        /// <summary>
        /// Each row's artist id (column 0) becomes a name through the artist cache, and the row's
        /// text column becomes the command. The last two AddItem arguments are always empty here.
        /// </summary>
        public async Task<MultipleArtists> GetAlbumArtistsForAlbumAsync(int albumId)
        {
            var cmd = AlbumViewSqlRepository.GetAlbumArtistsForAlbum(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) };

            var res = new MultipleArtists();
            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(cmd, con, param))
            {
                while (await reader.ReadAsync())
                {
                    var artistId = await DbHelpers.GetDbIntAsync(reader, 0);
                    var artist = _artistCache.GetById(artistId).ArtistName;
                    var cmdStr = await DbHelpers.GetDbStringAsync(reader, 1);
                    res.AddItem(cmdStr, artist, "", "");
                }

                return res;
            }
        }

        /// <summary>
        /// Inserts each name inside one transaction that is committed at the end. A single
        /// parameter list is reused, with its values overwritten per item. A failing insert is
        /// logged and skipped while the others continue.
        /// </summary>
        private void CreateNewArtists(List<string> newItems)
        {
            var cmd = AlbumViewSqlRepository.CreateNewArtist(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@name", string.Empty),
                new DatabaseParameter("@sort", string.Empty)
            };

            var index = 0;

            using (var con = GetConnection)
            using (var trans = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection))
            {
                foreach (var item in newItems)
                {
                    Log.Debug("Create artist: " + item);
                    try
                    {
                        param[0].Value = item;
                        // The sort order is taken from the helper's NewArtistSortOrders at the
                        // same position when one exists, otherwise from the name itself. With
                        // names [A, B, C] and sort orders [x], A gets x while B and C get their
                        // own names. InternalCreateArtistAndRatings passes one name at a time, so
                        // it always uses position 0.
                        if (_artistDatabaseHelpers.NewArtistSortOrders.Count == 0 ||
                            index >= _artistDatabaseHelpers.NewArtistSortOrders.Count)
                        {
                            param[1].Value = item;
                        }
                        else
                        {
                            param[1].Value = _artistDatabaseHelpers.NewArtistSortOrders[index];
                        }

                        ExecuteNonQueryUsingSpecificCon(cmd, con.DatabaseConnection, param, trans);
                    }
                    catch (Exception x)
                    {
                        Log.Warning($"Could not create new artist: {item}\nMessage:{x.Message}\nSt:{x.StackTrace}");
                    }

                    // The index advances even after a failure, so names and sort orders stay
                    // aligned by position.
                    index++;
                }

                trans.Commit();
            }
        }

        private int GetArtistIdByName(string name)
        {
            var cmd = AlbumViewSqlRepository.GetArtistIdByName(Connection.DatabaseType);
            var param = new List<DatabaseParameter> { new DatabaseParameter("@name", name) };

            // Runs on its own connection after CreateNewArtists has committed, so the newly
            // inserted name can be found.
            return ExecuteScalarAsInt(cmd, param);
        }

        /// <summary>
        /// Replaces an album's artist list. The old links are deleted, the artists resolved or
        /// created, and the album row set to the joined artist text and not various artists. The
        /// cached album is patched, new links inserted in list order, and the mapper caches
        /// rebuilt. Each step uses its own connection or transaction.
        /// </summary>
        public void UpdateAlbumArtistForAlbum(int albumId, MultipleArtists artists)
        {
            InternalDeleteArtistCrossAlbum(albumId);

            var res = InternalCreateArtistAndRatings(artists);

            // The same joined text becomes the album artist in the database and both AlbumArtist
            // and ArtistSortOrder in the cached album.
            var albumArtist = artists.ContentString(false);

            InternalUpdateAlbumArtistAndIsVa(albumArtist, false, albumId);

            // Only an album already in the cache is patched; a cache miss is left alone.
            var album = _albumCache.GetById(albumId);
            if (album is not null)
            {
                album.AlbumArtist = albumArtist;
                album.IsVA = false;
                album.ArtistSortOrder = albumArtist;
            }

            InternalCreateCrossArtistAlbumEntries(res, albumId);

            // The mapper caches are rebuilt as two parallel lists, so position i in
            // AlbumArtistMapper and in CommandsDictionary describe the same artist. This matches
            // the order values written to the database.
            _albumArtistMapperCache.AlbumArtistMapper.Remove(albumId);
            _albumArtistMapperCache.CommandsDictionary.Remove(albumId);

            _albumArtistMapperCache.AlbumArtistMapper[albumId] = new List<int>();
            _albumArtistMapperCache.CommandsDictionary[albumId] = new List<string>();

            foreach (var item in res)
            {
                _albumArtistMapperCache.AlbumArtistMapper[albumId].Add(item.Key);
                _albumArtistMapperCache.CommandsDictionary[albumId].Add(item.Value);
            }
        }

        private void InternalCreateCrossArtistAlbumEntries(List<KeyValuePair<int, string>> res, int albumId)
        {
            var cmd = AlbumViewSqlRepository.CreateCrossArtistAlbum(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@artistid", 0),
                new DatabaseParameter("@albumid", 0),
                new DatabaseParameter("@cmd", string.Empty),
                new DatabaseParameter("@order", 0)
            };

            using (var con = GetConnection)
            using (var trans = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection))
            {
                for (var i = 0; i < res.Count; i++)
                {
                    param[0].Value = res[i].Key;
                    param[1].Value = albumId;
                    param[2].Value = res[i].Value;
                    param[3].Value = i;

                    ExecuteNonQueryUsingSpecificCon(cmd, con.DatabaseConnection, param, trans);
                }

                trans.Commit();
            }
        }

        private void InternalUpdateAlbumArtistAndIsVa(string albumArtist, bool isVa, int albumId)
        {
            var cmd = AlbumViewSqlRepository.UpdateAlbumArtistAndIsVa(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@albumid", albumId),
                new DatabaseParameter("@albumartist", albumArtist),
                new DatabaseParameter("@IsVarious", isVa ? 1 : 0)
            };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        private void InternalDeleteArtistCrossAlbum(int albumId)
        {
            var cmd = AlbumViewSqlRepository.DeleteArtistCrossAlbum(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        /// <summary>
        /// Each artist is looked up in the cache by name, ignoring case under the current culture.
        /// A missing artist is inserted, its id read back by name, a rating row added for the
        /// active user and a cache entry added with the name as sort order. The second lookup then
        /// finds that entry. Pairs keep the input order, and two names differing only in case get
        /// the same id.
        /// </summary>
        private List<KeyValuePair<int, string>> InternalCreateArtistAndRatings(MultipleArtists artists)
        {
            var res = new List<KeyValuePair<int, string>>();
            for (var i = 0; i < artists.Count; i++)
            {
                var tmp = artists.GetItem(i);
                var command = tmp.Command;

                var artistIdItem = _artistCache.GetItemByExpression(x =>
                    x.Value.ArtistName.Equals(tmp.Artist, StringComparison.CurrentCultureIgnoreCase));
                if (artistIdItem == null)
                {
                    CreateNewArtists([tmp.Artist]);
                    var artistid = GetArtistIdByName(tmp.Artist);

                    InternalCreateArtistRating(artistid);

                    _artistCache.Add(new HeliumArtist { ArtistId = artistid, ArtistName = tmp.Artist, ArtistSortOrder = tmp.Artist });
                }

                var newArtistId = _artistCache.GetItemByExpression(x =>
                    x.Value.ArtistName.Equals(tmp.Artist, StringComparison.CurrentCultureIgnoreCase)).ArtistId;

                var item = new KeyValuePair<int, string>(newArtistId, command);
                res.Add(item);
            }

            return res;
        }

        /// <summary>
        /// Creates the rating row for the active user only.
        /// </summary>
        private void InternalCreateArtistRating(int artistId)
        {
            var cmd = AlbumViewSqlRepository.CreateArtistRating(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@artistid", artistId),
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
            };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        public void UpdateItemType(int id, byte itemType)
        {
            var cmd = AlbumViewSqlRepository.UpdateItemType(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@itemtype", itemType),
                new DatabaseParameter("@albumid", id)
            };

            ExecNonQueryUsingNewConnection(cmd, param);
        }

        /// <summary>
        /// Writes every rating in one transaction on one connection, using the passed userId
        /// instead of the active user. Commit runs only after all statements have run. An empty
        /// dictionary commits without writing anything.
        /// </summary>
        public async Task UpdateAlbumRatings(Dictionary<int, int> albumRatings, int userId)
        {
            var sql = AlbumViewSqlRepository.UpdateAlbumRatings(Connection.DatabaseType);
            using var con = GetConnection;
            using var trans = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection);
            foreach (var albumId in albumRatings.Keys)
            {
                var param = new List<DatabaseParameter>
                {
                   new DatabaseParameter("@rating", albumRatings[albumId]),
                   new DatabaseParameter("@albumid", albumId),
                   new DatabaseParameter("@userid", userId)
                };

                await ExecuteNonQueryUsingSpecificConAsync(sql, con, param, trans);
            }

            trans.Commit();
        }

        /// <summary>
        /// Hands out a connection from the base getter. This class disposes each connection it
        /// takes in a using block, and the caller owns this one the same way.
        /// </summary>
        public Connection GetNewConnection() => GetConnection;
        /// <summary>
        /// Maps album id to last-played time. If the query returns an album twice, the later row
        /// replaces the earlier one.
        /// </summary>
        public async Task<Dictionary<int, DateTime>> GetLastPlayedPerAlbumAsync(int userId)
        {
            var cmd = AlbumViewSqlRepository.GetAlbumsPlayedAtLeastOnce(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@userid", userId)
            };

            var result = new Dictionary<int, DateTime>();

            using var conn = GetConnection;
            using var reader = await ExecuteReaderAsync(cmd, conn, param);

            while (await reader.ReadAsync())
            {
                var albumId = await DbHelpers.GetDbIntAsync(reader, 0);
                var lastPlayed = DbHelpers.GetDbDateTime(reader, 1);

                result[albumId] = lastPlayed;
            }

            return result;
        }

        /// <summary>
        /// Passes topN to the top-genres query and pairs the genre rows with a separately queried
        /// total. Both go into one result, and the default topN is 7.
        /// </summary>
        public async Task<GenreInsightsResult> GetGenreInsightsAsync(int topN = 7)
        {
            var topGenresCmd = AlbumViewSqlRepository.GetTopGenres(Connection.DatabaseType);

            var topGenres = new List<GenreAlbumCount>();

            var totalCount = 0;

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@topn", topN)
            };

            using var conn = GetConnection;
            using var reader = await ExecuteReaderAsync(topGenresCmd, conn, param);

            while (await reader.ReadAsync())
            {
                topGenres.Add(new GenreAlbumCount
                {
                    Genre = await DbHelpers.GetDbStringAsync(reader, 0),
                    Count = await DbHelpers.GetDbIntAsync(reader, 1)
                });
            }

            var totalGenresCmd = AlbumViewSqlRepository.GetTotalGenres(Connection.DatabaseType);

            // Runs as its own scalar call while the first reader is still in scope, since the
            // using declarations dispose only when the method ends.
            totalCount = await ExecuteScalarAsync<int>(totalGenresCmd, null);

            return new GenreInsightsResult(topGenres, totalCount);
        }

        public async Task<double> GetTotalHoursListenedAsync(int userId)
        {
            var cmd = AlbumViewSqlRepository.GetTotalHoursListened(Connection.DatabaseType);

            var param = new List<DatabaseParameter> { new DatabaseParameter("@userid", userId) };

            // The scalar is widened with Convert.ToInt64, divided by 3600.0 and rounded to one
            // decimal place, so 5400 gives 1.5 and 100 gives 0.0.
            var totalMinutes = await ExecuteScalarAsync<int>(cmd, param);

            var result = Convert.ToInt64(totalMinutes) / 3600.0;

            return Math.Round(result, 1);
        }

        public async Task<Dictionary<string, double>> GetHoursUnlistenedPerGenreAsync(int userId)
        {
            var cmd = AlbumViewSqlRepository.GetUnlistenedSecondsPerGenre(Connection.DatabaseType);

            var param = new List<DatabaseParameter>
            {
                new DatabaseParameter("@userid", userId)
            };

            // Keys compare without regard to case, so genres differing only in case share one
            // entry, and the later row's value replaces the earlier one.
            var result = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);

            using var conn = GetConnection;
            using var reader = await ExecuteReaderAsync(cmd, conn, param);

            while (await reader.ReadAsync())
            {
                var genre = await DbHelpers.GetDbStringAsync(reader, 0);
                var seconds = await DbHelpers.GetDbLongAsync(reader, 1);

                var hours = seconds / 3600.0; // convert seconds → hours
                // Rounded to one decimal place: 5400 seconds gives 1.5, and 100 seconds gives 0.0.
                result[genre] = Math.Round(hours, 1);
            }

            return result;
        }
    }
}
