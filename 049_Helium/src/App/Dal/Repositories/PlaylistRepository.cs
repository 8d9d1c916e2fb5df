/*
 * Reads and writes playlists, playlist folders, smart playlists and smart playlist folders for the
 * active user. SQL text comes from PlaylistSqlRepository per database type, and reader rows are
 * mapped to model objects by column position. Single-row writes run through the base class's
 * ExecNonQuery helpers on a fresh connection. Bulk rewrites (add, shuffle, BPM sort, dedupe, key
 * mix, fallback update) open one connection, check in batches which detail ids still exist in
 * tblDetail, then insert entries with consecutive order ids inside one transaction. Most
 * content-changing calls set the playlist state's IsDirty flag. Folder deletes walk the tree into
 * two instance-level id sets, then delete playlists before folders.
 */
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Types;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Abstractions.Types;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories.Base;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Repositories;

public class PlaylistRepository : RepositoryBase, IPlaylistDal
{
    /// <summary>
    /// Every method that rewrites playlist entries, and DeletePlaylist and RenamePlaylist, set
    /// IsDirty to true on this state object. Folder, smart playlist, lock, share and move calls
    /// leave it untouched.
    /// </summary>
    private readonly IHeliumPlaylistState _heliumPlaylistState;
    /// <summary>
    /// Used only by SortByBpmAsync, to turn detail ids into tracks that carry a Bpm value.
    /// </summary>
    private readonly IHeliumTracksCache _heliumTracksCache;
    /// <summary>
    /// Caps the number of ids bound into one IN (...) clause by the existence checks. For example,
    /// 2000 distinct ids run as three queries of 900, 900 and 200 ids.
    /// </summary>
    private const int DetailIdValidationBatchSize = 900;
    /// <summary>
    /// Filled by RecursePlaylistFolderAsync and emptied at the start of DeleteFolderAsync and
    /// DeleteSmpFolderAsync. Because the set lives on the instance, two folder deletes on the same
    /// repository must not run at the same time.
    /// </summary>
    private readonly HashSet<int> _playlistIdList;
    /// <summary>
    /// Holds the start folder and every folder reached beneath it during a recursive delete. Like
    /// the playlist set, it is shared instance state that is reset only at the start of each delete
    /// call.
    /// </summary>
    private readonly HashSet<int> _folderIdList;

    /// <summary>
    /// Stores the state and cache collaborators and starts both id sets empty. Everything else is
    /// forwarded to RepositoryBase.
    /// </summary>
    public PlaylistRepository(IConnection connection,
                              IImLog log,
                              IExtendedLogging extendedLogging,
                              IConnectionProps connectionProps,
                              IHeliumPlaylistState heliumPlaylistState,
                              IHeliumTracksCache heliumTracksCache,
                              IFromGenerator fromGenerator)
        : base(connection, log, extendedLogging, connectionProps, fromGenerator)
    {
        _heliumPlaylistState = heliumPlaylistState;
        _heliumTracksCache = heliumTracksCache;
        _playlistIdList = new HashSet<int>();
        _folderIdList = new HashSet<int>();
    }

    #region Get

    /// <summary>
    /// Returns the user's own playlists followed by the playlists shared with them. Each list comes
    /// from its own query and connection. The lists are concatenated without removing duplicates.
    /// </summary>
    public List<HeliumPlaylist> GetPlaylistsSync()
    {
        var res = InternalGetPlaylistsSync();
        var shared = InternalGetSharedPlaylistSync();
        res.AddRange(shared);
        return res;
    }

    private List<HeliumPlaylist> InternalGetPlaylistsSync()
    {
        // The only parameter is the active user id, read from HeliumGlobal when the call runs, not
        // when the repository is constructed.
        var sql = PlaylistSqlRepository.GetPlaylists(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

        var res = new List<HeliumPlaylist>();
        using (var con = GetConnection)
        using (var r = ExecuteReader(sql, con, dbParameters))
        {
            while (r.Read())
            {
                DateTime? created = null;
                // Created is read only when column 6 holds a value, so a database NULL stays null
                // on the model.
                if (!r.IsDBNull(6))
                {
                    created = DbHelpers.GetDbDateTime(r, 6);
                }

                // Columns map by position: 0 count, 1 id, 2 name, 3 folder, 4 lock flag, 5 shared
                // flag, 6 created. Lock and shared count as true only when the column equals 1.
                // UserId is not read from the row; it is always set to the active user.
                var item = new HeliumPlaylist
                {
                    Count = DbHelpers.GetDbIntSafe(r, 0),
                    PlaylistId = DbHelpers.GetDbIntSafe(r, 1),
                    Name = DbHelpers.GetDbStringSafe(r, 2),
                    FolderId = DbHelpers.GetDbIntSafe(r, 3),
                    IsLocked = DbHelpers.GetDbIntSafe(r, 4) == 1,
                    Shared = DbHelpers.GetDbIntSafe(r, 5) == 1,
                    UserId = HeliumGlobal.Instance.ActiveUserId,
                    Created = created
                };
                res.Add(item);
            }

            return res;
        }
    }

    /// <summary>
    /// Uses the same column layout as the own-playlist reader, except that column 5 holds an owner
    /// user id instead of a shared flag. That is why Shared is forced to true and UserId is taken
    /// from the row.
    /// </summary>
    private List<HeliumPlaylist> InternalGetSharedPlaylistSync()
    {
        var sql = PlaylistSqlRepository.GetSharedPlaylists(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

        var res = new List<HeliumPlaylist>();
        using (var con = GetConnection)
        using (var r = ExecuteReader(sql, con, dbParameters))
        {
            while (r.Read())
            {
                DateTime? created = null;
                if (!r.IsDBNull(6))
                {
                    created = DbHelpers.GetDbDateTime(r, 6);
                }

                var item = new HeliumPlaylist
                {
                    Count = DbHelpers.GetDbIntSafe(r, 0),
                    PlaylistId = DbHelpers.GetDbIntSafe(r, 1),
                    Name = DbHelpers.GetDbStringSafe(r, 2),
                    FolderId = DbHelpers.GetDbIntSafe(r, 3),
                    IsLocked = DbHelpers.GetDbIntSafe(r, 4) == 1,
                    Shared = true,
                    UserId = DbHelpers.GetDbIntSafe(r, 5),
                    Created = created
                };
                res.Add(item);
            }

            return res;
        }
    }

    /// <summary>
    /// Clears the connection pool before reading. It then awaits the own and shared queries one
    /// after the other and appends the shared results after the own ones.
    /// </summary>
    public async Task<List<HeliumPlaylist>> GetPlaylistsAsync()
    {
        Helium.Dal.Core.Connection.ClearConnectionPool();
        var res = await InternalGetPlaylistsAsync();
        var shared = await InternalGetSharedPlaylists();
        res.AddRange(shared);
        return res;
    }

    /// <summary>
    /// Async version of the own-playlist read. It passes -1 as the third GetDbIntAsync argument for
    /// count, lock and shared, 0 for folder, and none for the id. A -1 in the lock or shared column
    /// compares unequal to 1 and therefore maps to false.
    /// </summary>
    private async Task<List<HeliumPlaylist>> InternalGetPlaylistsAsync()
    {
        var sql = PlaylistSqlRepository.GetPlaylists(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

        var res = new List<HeliumPlaylist>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                DateTime? created = null;
                if (!r.IsDBNull(6))
                {
                    created = DbHelpers.GetDbDateTime(r, 6);
                }

                var item = new HeliumPlaylist
                {
                    Count = await DbHelpers.GetDbIntAsync(r, 0, -1),
                    PlaylistId = await DbHelpers.GetDbIntAsync(r, 1),
                    Name = await DbHelpers.GetDbStringAsync(r, 2),
                    FolderId = await DbHelpers.GetDbIntAsync(r, 3, 0),
                    IsLocked = await DbHelpers.GetDbIntAsync(r, 4, -1) == 1,
                    Shared = await DbHelpers.GetDbIntAsync(r, 5, -1) == 1,
                    UserId = HeliumGlobal.Instance.ActiveUserId,
                    Created = created
                };
                res.Add(item);
            }

            return res;
        }
    }

    /// <summary>
    /// Async shared-playlist read. Shared is fixed to true and UserId comes from column 5, as in
    /// the sync version. Column 6 goes straight to GetDbDateTime, without the IsDBNull check used
    /// by the other three readers.
    /// </summary>
    private async Task<List<HeliumPlaylist>> InternalGetSharedPlaylists()
    {
        var res = new List<HeliumPlaylist>();
        var sql = PlaylistSqlRepository.GetSharedPlaylists(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                var item = new HeliumPlaylist
                {
                    Count = await DbHelpers.GetDbIntAsync(r, 0, -1),
                    PlaylistId = await DbHelpers.GetDbIntAsync(r, 1, -1),
                    Name = await DbHelpers.GetDbStringAsync(r, 2),
                    FolderId = await DbHelpers.GetDbIntAsync(r, 3),
                    IsLocked = await DbHelpers.GetDbIntAsync(r, 4, -1) == 1,
                    Shared = true,
                    UserId = await DbHelpers.GetDbIntAsync(r, 5, -1),
                    Created = DbHelpers.GetDbDateTime(r, 6)
                };
                res.Add(item);
            }

            return res;
        }
    }

    /// <summary>
    /// Returns the active user's regular playlist folders. Columns are 0 folder id, 1 name and 2
    /// parent id, with 0 passed as the third argument for the parent.
    /// </summary>
    public async Task<List<HeliumPlaylistFolder>> GetPlaylistFoldersAsync()
    {
        var sql = PlaylistSqlRepository.GetPlaylistFolders(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };
        var res = new List<HeliumPlaylistFolder>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                var item = new HeliumPlaylistFolder
                {
                    FolderId = await DbHelpers.GetDbIntAsync(r, 0),
                    FolderName = await DbHelpers.GetDbStringAsync(r, 1),
                    ParentFolderId = await DbHelpers.GetDbIntAsync(r, 2, 0)
                };
                res.Add(item);
            }

            return res;
        }
    }

    /// <summary>
    /// Sync counterpart of GetPlaylistFoldersAsync, reading all three columns through the Safe
    /// helpers rather than with explicit fallback arguments.
    /// </summary>
    public List<HeliumPlaylistFolder> GetPlaylistFoldersSync()
    {
        var sql = PlaylistSqlRepository.GetPlaylistFolders(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };
        var res = new List<HeliumPlaylistFolder>();
        using (var con = GetConnection)
        using (var r = ExecuteReader(sql, con, dbParameters))
        {
            while (r.Read())
            {
                var item = new HeliumPlaylistFolder
                {
                    FolderId = DbHelpers.GetDbIntSafe(r, 0),
                    FolderName = DbHelpers.GetDbStringSafe(r, 1),
                    ParentFolderId = DbHelpers.GetDbIntSafe(r, 2)
                };
                res.Add(item);
            }

            return res;
        }
    }

    /// <summary>
    /// Returns one holder per entry row, in the order the query returns them. Id is column 0
    /// (passed -1 as fallback) and Added is column 1. PastePlaylistAsync uses this list to copy a
    /// playlist's entries.
    /// </summary>
    public async Task<List<IdAddedDateHolder>> GetTrackIdsForPlaylistAsync(int playlistId)
    {
        var sql = PlaylistSqlRepository.GetTrackIdsForPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>() { new DatabaseParameter("@plsid", playlistId) };
        var res = new List<IdAddedDateHolder>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                res.Add(new IdAddedDateHolder
                {
                    Id = await DbHelpers.GetDbIntAsync(r, 0, -1),
                    Added = DbHelpers.GetDbDateTime(r, 1, true)
                });
            }

            return res;
        }
    }

    #endregion

    #region Create
    /// <summary>
    /// Inserts a playlist row, then looks its id up again by name, because the insert itself
    /// returns nothing. A parentFolder of 0 or less is stored as NULL. Shared is stored as 1 or 0,
    /// and the created time is local DateTime.Now.
    /// </summary>
    public int CreatePlaylist(string name, int parentFolder, bool shared)
    {
        var sql = PlaylistSqlRepository.CreatePlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@name", name),
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId),
            new DatabaseParameter("@folderid", parentFolder > 0 ? parentFolder : DBNull.Value),
            new DatabaseParameter("@shared", shared ? 1 : 0),
            new DatabaseParameter("@created", DateTime.Now)
        };

        // The insert runs on its own connection and finishes before the name lookup below starts.
        ExecNonQueryUsingNewConnection(sql, dbParameters);

        // take latest playlist_id
        var playlistId = GetPlaylistIdByName(name);
        // Set only after both the insert and the lookup have returned. An exception from either
        // leaves the flag unchanged.
        _heliumPlaylistState.IsDirty = true;

        return playlistId;
    }

    /// <summary>
    /// Looks the playlist up by name alone and passes 0 as the scalar fallback, so CreatePlaylist
    /// returns 0 when the query yields nothing. When several playlists share a name, the SQL
    /// decides which id comes back.
    /// </summary>
    private int GetPlaylistIdByName(string name)
    {
        var sql = PlaylistSqlRepository.GetPlaylistIdByName(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@name", name) };
        return ExecuteScalarAsInt(sql, dbParameters, 0);
    }

    /// <summary>
    /// Picks the order id for the next appended entry. Examples: a max order id of 5 gives 6. A max
    /// of 0 with one or more tracks (a single entry at order 0) gives 1. A max of 0 with no tracks
    /// gives 0, so an empty playlist starts at 0.
    /// </summary>
    private async Task<int> GetNewOrderIdAsync(int playlistId)
    {
        // The max order id and the track count are read in two separate scalar queries, each on a
        // connection the base class opens.
        var currentOrderId = await InternalGetMaxOrderId(playlistId);
        var trackCountResult = await InternalGetPlaylistTrackCount(playlistId);
        var res = currentOrderId;
        if (res > 0)
        {
            res += 1;
        }

        if (res == 0 && trackCountResult > 0)
        {
            res += 1;
        }

        return res;
    }

    /// <summary>
    /// Passes 0 as the scalar fallback, so an empty playlist reports 0 here, the same as a playlist
    /// whose top order id is 0.
    /// </summary>
    private async Task<int> InternalGetMaxOrderId(int playlistId)
    {
        var sql = PlaylistSqlRepository.GetMaxOrderIdForPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        return await ExecuteScalarAsIntAsync(sql, dbParameters, 0);
    }

    /// <summary>
    /// Passes no fallback value, unlike InternalGetMaxOrderId. The count is only compared against 0
    /// in GetNewOrderIdAsync.
    /// </summary>
    private async Task<int> InternalGetPlaylistTrackCount(int playlistId)
    {
        var sql = PlaylistSqlRepository.GetPlaylistTrackCount(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        return await ExecuteScalarAsIntAsync(sql, dbParameters);
    }

    /// <summary>
    /// Appends tracks after the playlist's current last order id. It returns false for a null list,
    /// for a playlist that does not exist, or when any insert or the commit fails. Any single
    /// insert failure rolls back the whole batch, so the playlist receives either all valid tracks
    /// or none.
    /// </summary>
    public async Task<bool> AddTracksToPlaylistAsync(int playlistId, List<HeliumTrack> tracks)
    {
        if (tracks == null)
        {
            return false;
        }

        var sql = PlaylistSqlRepository.InsertPlaylistTrack(Connection.DatabaseType);
        var res = true;

        // The starting order id is computed before the main connection opens, from two separate
        // scalar queries.
        var orderId = await GetNewOrderIdAsync(playlistId);
        using (var con = GetConnection)
        {
            // Check playlist exists before inserting
            if (!await InternalPlaylistExistsAsync(playlistId, con))
            {
                // This early return, like the null-list return above, skips the IsDirty update at
                // the end of the method.
                Log.Warning($"AddTracksToPlaylistAsync: skipping insert — playlist {playlistId} no longer exists");
                return false;
            }

            // Pre-validate: bulk check which DetailIds actually exist in tblDetail
            var detailIds = tracks.Select(x => x.DetailId).ToList();
            // One batched lookup replaces a per-track existence check. Duplicate detail ids in the
            // input are queried once but inserted as many times as they appear.
            var existingDetailIds = await InternalGetExistingDetailIdsAsync(detailIds, con);

            using (var trans = con.DatabaseConnection.BeginTransactionCompat())
            {
                foreach (var track in tracks)
                {
                    // Skip tracks that don't exist in tblDetail (avoid FK violation)
                    if (track.DetailId <= 0 || !existingDetailIds.Contains(track.DetailId))
                    {
                        Log.Warning($"AddTracksToPlaylistAsync: skipping track '{track.Title}' — DetailId {track.DetailId} does not exist");
                        continue;
                    }

                    try
                    {
                        // Uses the track's own Added value when it has one. Otherwise the entry is
                        // stamped with the current local time.
                        DateTime added = DateTime.Now;
                        if (track.Added != null)
                        {
                            added = (DateTime)track.Added;
                        }

                        var dbParameters = new List<DatabaseParameter>
                        {
                            new DatabaseParameter("@plsid", playlistId),
                            new DatabaseParameter("@detailid", track.DetailId),
                            new DatabaseParameter("@orderid", orderId),
                            new DatabaseParameter("@added", added)
                        };

                        // The last argument is true only when the connection's database type is
                        // PostgreSQL. This is the only insert in the file that passes it.
                        await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParameters, trans, Connection.DatabaseType == DatabaseTypes.PostgreSQL);
                        // The order id advances only after a successful insert. Skipped or failed
                        // tracks therefore leave no gap; for example, three tracks with the middle
                        // one skipped get order ids n and n+1.
                        orderId++;
                    }
                    catch (Exception e)
                    {
                        Log.Warning("Error adding to playlist: " + e.Message + "\nst:" + e.StackTrace);
                        // The loop keeps trying the remaining tracks after a failure, but res
                        // stays false, so the transaction is rolled back below.
                        res = false;
                    }
                }

                // A commit is attempted only when every attempted insert succeeded. If the commit
                // throws, the method rolls back and reports false.
                if (res)
                {
                    try
                    {
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        Log.Warning("Unable to commit playlist update (AddTracks): " + ex.Message);
                        trans.Rollback();
                        res = false;
                    }
                }
                else
                {
                    trans.Rollback();
                }
            }
        }

        // Reached after either a commit or a rollback, so the state is marked dirty even when
        // nothing was written.
        _heliumPlaylistState.IsDirty = true;

        return res;
    }

    /// <summary>
    /// Uses a literal query against tblPlaylists rather than the per-database SQL repository. The
    /// result is true exactly when at least one row comes back.
    /// </summary>
    private async Task<bool> InternalPlaylistExistsAsync(int playlistId, Connection con)
    {
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        await using (var r = await ExecuteReaderAsync("SELECT Playlist_ID FROM tblPlaylists WHERE Playlist_ID = @plsid", con, dbParameters))
        {
            return await r.ReadAsync();
        }
    }

    /// <summary>
    /// Returns the subset of detailIds present in tblDetail. An empty input runs no query and
    /// returns an empty set. Ids are de-duplicated first, then queried in slices of
    /// DetailIdValidationBatchSize on the caller's connection.
    /// </summary>
    private async Task<HashSet<int>> InternalGetExistingDetailIdsAsync(List<int> detailIds, Connection con)
    {
        var existing = new HashSet<int>();
        var distinctIds = detailIds.Distinct().ToList();

        for (var offset = 0; offset < distinctIds.Count; offset += DetailIdValidationBatchSize)
        {
            var batch = distinctIds.Skip(offset).Take(DetailIdValidationBatchSize).ToList();
            var dbParameters = new List<DatabaseParameter>();
            var ids = new List<string>();
            for (var i = 0; i < batch.Count; i++)
            {
                // Parameter names include the offset, so they stay unique across batches; the
                // second batch of 900 starts at @did900.
                var name = $"@did{offset + i}";
                ids.Add(name);
                dbParameters.Add(new DatabaseParameter(name, batch[i]));
            }

            // Only the generated placeholder names are joined into the SQL text. The id values
            // themselves are bound as parameters.
            var sql = "SELECT Detail_ID FROM tblDetail WHERE Detail_ID IN (" + string.Join(",", ids) + ")";
            await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
            {
                while (await r.ReadAsync())
                {
                    // Passes -1 as the fallback for the id column.
                    existing.Add(await DbHelpers.GetDbIntAsync(r, 0, -1));
                }
            }
        }

        return existing;
    }

    /// <summary>
    /// Sync twin of InternalGetExistingDetailIdsAsync, with the same batching and parameter naming,
    /// reading ids with GetDbInt. It is used by the sync add paths and the fallback update.
    /// </summary>
    private HashSet<int> InternalGetExistingDetailIds(List<int> detailIds, Connection con)
    {
        var existing = new HashSet<int>();
        var distinctIds = detailIds.Distinct().ToList();

        for (var offset = 0; offset < distinctIds.Count; offset += DetailIdValidationBatchSize)
        {
            var batch = distinctIds.Skip(offset).Take(DetailIdValidationBatchSize).ToList();
            var dbParameters = new List<DatabaseParameter>();
            var ids = new List<string>();
            for (var i = 0; i < batch.Count; i++)
            {
                var name = $"@did{offset + i}";
                ids.Add(name);
                dbParameters.Add(new DatabaseParameter(name, batch[i]));
            }

            var sql = "SELECT Detail_ID FROM tblDetail WHERE Detail_ID IN (" + string.Join(",", ids) + ")";
            using (var r = ExecuteReader(sql, con, dbParameters))
            {
                while (r.Read())
                {
                    existing.Add(DbHelpers.GetDbInt(r, 0));
                }
            }
        }

        return existing;
    }

    /// <summary>
    /// Creates a regular playlist folder for the active user. A parentFolder of 0 or less becomes
    /// NULL, which puts the folder at the top level. The playlist state is not marked dirty.
    /// </summary>
    public void CreateFolder(string name, int parentFolder)
    {
        var sql = PlaylistSqlRepository.CreatePlaylistFolder(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@name", name),
            new DatabaseParameter("@parentid", parentFolder > 0 ? parentFolder : DBNull.Value),
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }
    #endregion Create

    #region Delete
    /// <summary>
    /// Depth-first walk that adds folderId and all playlists directly in it to the instance sets,
    /// then recurses into each child folder. Every query opens its own connection, so a deep tree
    /// means many short connections.
    /// </summary>
    private async Task RecursePlaylistFolderAsync(int folderId, bool isSmp)
    {
        _folderIdList.Add(folderId);

        var playlistIds = await InternalGetPlaylistsInFolder(folderId, isSmp);
        foreach (var playlistId in playlistIds)
        {
            _playlistIdList.Add(playlistId);
        }

        var folderIds = await InternalGetFoldersInPlaylistFolder(folderId, isSmp);
        // Child folder ids returned more than once by the query are visited only once.
        var d = folderIds.Distinct();
        foreach (var f in d)
        {
            await RecursePlaylistFolderAsync(f, isSmp);
        }
    }

    /// <summary>
    /// isSmartPlaylist selects the smart-playlist query instead of the regular one. Both are
    /// filtered by folder and by the active user. Ids are read with -1 as fallback.
    /// </summary>
    private async Task<List<int>> InternalGetPlaylistsInFolder(int folderId, bool isSmartPlaylist)
    {
        var res = new List<int>();
        var sql = isSmartPlaylist ? PlaylistSqlRepository.GetSmartPlaylistsInFolder(Connection.DatabaseType) : PlaylistSqlRepository.GetPlaylistsInFolder(Connection.DatabaseType);

        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@folderid", folderId),
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                var id = await DbHelpers.GetDbIntAsync(r, 0, -1);
                res.Add(id);
            }

            return res;
        }
    }

    /// <summary>
    /// Unlike InternalGetPlaylistsInFolder, this binds only the folder id, with no user filter. The
    /// folder id is passed as given, not mapped to NULL.
    /// </summary>
    private async Task<List<int>> InternalGetFoldersInPlaylistFolder(int folderId, bool isSmartPlaylist)
    {
        var res = new List<int>();
        var sql = isSmartPlaylist ? PlaylistSqlRepository.GetFoldersInSmartPlaylistFolder(Connection.DatabaseType) :
                                      PlaylistSqlRepository.GetFoldersInPlaylistFolder(Connection.DatabaseType);

        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@folderid", folderId)
        };
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                var id = await DbHelpers.GetDbIntAsync(r, 0, -1);
                res.Add(id);
            }

            return res;
        }
    }

    /// <summary>
    /// Deletes a folder subtree. The id sets are cleared first, then filled by the recursive walk.
    /// All collected playlists are deleted before any folder. Each delete is a separate statement
    /// on its own connection, not one transaction.
    /// </summary>
    public async Task DeleteFolderAsync(int folderId)
    {
        _folderIdList.Clear();
        _playlistIdList.Clear();
        await RecursePlaylistFolderAsync(folderId, false);

        foreach (var plsId in _playlistIdList)
        {
            await InternalDeletePlaylist(plsId);
        }

        foreach (var fdrId in _folderIdList)
        {
            await InternalDeletePlaylistFolder(fdrId);
        }
    }

    /// <summary>
    /// Runs the regular playlist delete through the async helper on a new connection. Unlike
    /// DeletePlaylist, it does not mark the playlist state dirty.
    /// </summary>
    private async Task InternalDeletePlaylist(int playlistId)
    {
        var sql = PlaylistSqlRepository.DeletePlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@plsid", playlistId)
        };

        await ExecNonQueryAsync(sql, dbParameters);
    }

    /// <summary>
    /// Deletes one regular folder row. DeleteFolderAsync calls it once for every folder collected
    /// during the walk.
    /// </summary>
    private async Task InternalDeletePlaylistFolder(int folderId)
    {
        var sql = PlaylistSqlRepository.DeletePlaylistFolder(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@folderid", folderId)
        };

        await ExecNonQueryAsync(sql, dbParameters);
    }

    /// <summary>
    /// Sync single-playlist delete that, unlike the folder-delete path, sets IsDirty afterwards.
    /// </summary>
    public void DeletePlaylist(int playlistId)
    {
        var sql = PlaylistSqlRepository.DeletePlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@plsid", playlistId)
        };

        ExecNonQueryUsingNewConnection(sql, dbParameters);
        _heliumPlaylistState.IsDirty = true;
    }
    #endregion Delete

    #region Folders
    /// <summary>
    /// Returns the names of the child folders. It uses the same SQL as
    /// InternalGetFoldersInPlaylistFolder but reads column 1, the name, where that method reads
    /// column 0, the id. A folderId of 0 or less is sent as NULL to mean the top level.
    /// </summary>
    public async Task<List<string>> GetFoldersInFolderAsync(int folderId)
    {
        var sql = PlaylistSqlRepository.GetFoldersInPlaylistFolder(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@folderid", folderId <= 0 ? DBNull.Value : folderId)
        };
        var res = new List<string>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                res.Add(await DbHelpers.GetDbStringAsync(r, 1));
            }
            return res;
        }
    }

    /// <summary>
    /// Renames a regular folder on a new connection. The playlist state is left unchanged.
    /// </summary>
    public void RenamePlaylistFolder(int folderId, string name)
    {
        var sql = PlaylistSqlRepository.RenameFolder(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@name", name),
            new DatabaseParameter("@folderid", folderId)
        };
        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }

    /// <summary>
    /// Lists playlist names in a folder, with 0 or less mapped to NULL for the top level. Callers
    /// can use the list to check for name clashes.
    /// </summary>
    public async Task<List<string>> GetPlaylistNamesInFolderAsync(int folderId)
    {
        var sql = PlaylistSqlRepository.GetPlaylistNamesInFolder(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@folderid", folderId <= 0 ? DBNull.Value : folderId)
        };
        var res = new List<string>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                res.Add(await DbHelpers.GetDbStringAsync(r, 0));
            }
            return res;
        }
    }
    #endregion Folders

    #region Rename
    /// <summary>
    /// Renames a playlist and marks the playlist state dirty.
    /// </summary>
    public void RenamePlaylist(int playlistId, string name)
    {
        var sql = PlaylistSqlRepository.RenamePlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@name", name),
            new DatabaseParameter("@plsid", playlistId)
        };

        ExecNonQueryUsingNewConnection(sql, dbParameters);
        _heliumPlaylistState.IsDirty = true;
    }
    #endregion Rename

    #region Remove

    /// <summary>
    /// Removes an entry by its order id, that is, by position rather than by detail id.
    /// </summary>
    public void RemoveFromPlaylist(int playlistId, int orderId)
    {
        var sql = PlaylistSqlRepository.RemoveFromPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@plsid", playlistId),
            new DatabaseParameter("@orderid", orderId)
        };

        ExecNonQueryUsingNewConnection(sql, dbParameters);
        _heliumPlaylistState.IsDirty = true;
    }

    /// <summary>
    /// Deletes all entries of the playlist on a new connection that commits on its own.
    /// InsertTracksToPlaylistAsync and UpdatePlaylistFromTracksAsync call it before re-adding
    /// entries, outside the transaction used for the re-add.
    /// </summary>
    public void ClearPlaylist(int playlistId)
    {
        var sql = PlaylistSqlRepository.ClearPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@plsid", playlistId)
        };
        ExecNonQueryUsingNewConnection(sql, dbParameters);
        _heliumPlaylistState.IsDirty = true;
    }
    #endregion Remove

    #region Add
    /// <summary>
    /// Writes entries with order ids counted from 0, not from the playlist's current maximum, so
    /// the target should be empty; PastePlaylistAsync passes a freshly created playlist. A missing
    /// id still uses up its position; for example, [3, 8, 5] with 8 missing gives 3 at order 0 and
    /// 5 at order 2.
    /// </summary>
    public void AddTracksFromDetailIds(int playlistId, List<int> detailIds)
    {
        var orderId = 0;
        var sql = PlaylistSqlRepository.InsertPlaylistTrack(Connection.DatabaseType);
        using (var con = GetConnection)
        {
            var existingDetailIds = InternalGetExistingDetailIds(detailIds, con);

            using (var trans = con.DatabaseConnection.BeginTransactionCompat())
            {
                foreach (var detailid in detailIds)
                {
                    if (!existingDetailIds.Contains(detailid))
                    {
                        Log.Warning($"AddTracksFromDetailIds: skipping DetailId {detailid} — no longer exists");
                        orderId++;
                        continue;
                    }

                    var dbParameters = new List<DatabaseParameter>
                    {
                        new DatabaseParameter("@plsid", playlistId),
                        new DatabaseParameter("@detailid", detailid),
                        new DatabaseParameter("@orderid", orderId),
                        new DatabaseParameter("@added", DateTime.Now)
                    };

                    try
                    {
                        // Passes the raw DatabaseConnection to the sync helper, whereas the async
                        // helpers take the Connection wrapper.
                        ExecuteNonQueryUsingSpecificCon(sql, con.DatabaseConnection, dbParameters, trans);
                    }
                    catch (Exception e)
                    {
                        // A failed insert is only logged. The remaining ids are still written and
                        // the commit below still runs, so a partial copy can be committed.
                        Log.Warning("Error in AddTracksFromDetailIds: " + e.Message);
                    }

                    orderId++;
                }

                // The commit is attempted whatever happened to individual inserts, and IsDirty is
                // set afterwards even if the commit is rolled back.
                try
                {
                    trans.Commit();
                }
                catch (Exception e)
                {
                    Log.Warning("Unable to commit playlist update (AddTracksFromDetailIds): " + e.Message);
                    trans.Rollback();
                }
            }
        }
        _heliumPlaylistState.IsDirty = true;
    }

    /// <summary>
    /// Inserts into a transaction the caller owns and never commits or rolls back itself. Order ids
    /// start at 0, and missing ids still use up a position. Insert exceptions are caught here, so
    /// they never reach the caller's catch block.
    /// </summary>
    private void AddTracksFromDetailIdsWithTransaction(int playlistId, List<int> detailIds, IDbConnection con, IDbTransaction trans)
    {
        var orderId = 0;
        var sql = PlaylistSqlRepository.InsertPlaylistTrack(Connection.DatabaseType);

        HashSet<int> existingDetailIds;
        // The existence check runs on a separate temporary connection, outside the caller's
        // transaction.
        using (var tempCon = GetConnection)
        {
            existingDetailIds = InternalGetExistingDetailIds(detailIds, tempCon);
        }

        foreach (var detailid in detailIds)
        {
            if (!existingDetailIds.Contains(detailid))
            {
                Log.Warning($"AddTracksFromDetailIdsWithTransaction: skipping DetailId {detailid} — no longer exists");
                orderId++;
                continue;
            }

            var dbParameters = new List<DatabaseParameter>
            {
                new DatabaseParameter("@plsid", playlistId),
                new DatabaseParameter("@detailid", detailid),
                new DatabaseParameter("@orderid", orderId),
                new DatabaseParameter("@added", DateTime.Now)
            };

            try
            {
                ExecuteNonQueryUsingSpecificCon(sql, con, dbParameters, trans);
            }
            catch (Exception e)
            {
                Log.Warning("Error in AddTracksFromDetailIdsWithTransaction: " + e.Message);
            }

            orderId++;
        }
    }

    /// <summary>
    /// Copies a playlist into folderId as "Copy of" plus its name, keeping its shared flag. The
    /// source is found among own and shared playlists. An unknown playlistId leaves sourcePlaylist
    /// null, so the next line throws. Entries are copied in the order GetTrackIdsForPlaylistAsync
    /// returns them, and each gets a new Added time.
    /// </summary>
    public async Task PastePlaylistAsync(int playlistId, int folderId)
    {
        // get previous playlist
        var sourcePlaylist = (await GetPlaylistsAsync()).FirstOrDefault(x => x.PlaylistId == playlistId);
        var newName = "Copy of " + sourcePlaylist.Name;
        var newPlaylistId = CreatePlaylist(newName, folderId, sourcePlaylist.Shared);

        // get ids for previous playlist
        var ids = await GetTrackIdsForPlaylistAsync(sourcePlaylist.PlaylistId);
        AddTracksFromDetailIds(newPlaylistId, ids.Select(x => x.Id).ToList());
    }
    #endregion Add

    #region Cut
    /// <summary>
    /// Moves a playlist into a folder. A folderId of 0 or less sends NULL, which moves it to the
    /// top level. MovePlaylistToFolder calls this method.
    /// </summary>
    public void CutPlaylist(int playlistId, int folderId)
    {
        var sql = PlaylistSqlRepository.MovePlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@folderid", folderId <= 0 ? DBNull.Value : folderId),
            new DatabaseParameter("@plsid", playlistId)
        };
        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }
    #endregion Cut

    #region Smart Playlists
    /// <summary>
    /// Returns the active user's smart playlists. Columns are 0 id, 1 name, 2 folder and 3 shared.
    /// Any exception is logged with the SQL text and swallowed, so the caller gets whatever rows
    /// were read before the error, possibly none.
    /// </summary>
    public List<HeliumPlaylist> GetSmartPlaylistsSync()
    {
        var sql = PlaylistSqlRepository.GetSmartPlaylists(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

        var res = new List<HeliumPlaylist>();
        try
        {
            using (var con = GetConnection)
            using (var r = ExecuteReader(sql, con, dbParameters))
            {
                while (r.Read())
                {
                    var item = new HeliumPlaylist
                    {
                        PlaylistId = DbHelpers.GetDbInt(r, 0, -1),
                        Name = DbHelpers.GetDbStringSafe(r, 1),
                        FolderId = DbHelpers.GetDbInt(r, 2, -1),
                        Shared = DbHelpers.GetDbBool(r, 3),
                        UserId = HeliumGlobal.Instance.ActiveUserId
                    };
                    res.Add(item);
                }
            }
        }
        catch (Exception e)
        {
            Log.Error($"GetSmartPlaylists: sql:{sql}, ex:{e.Message}, st:{e.StackTrace}");
        }

        return res;
    }

    /// <summary>
    /// Sync smart-folder read that passes -1 as the parent-id fallback, whereas
    /// GetSmartPlaylistFoldersAsync passes 0. Code comparing ParentFolderId from both should not
    /// assume the same value for a top-level folder.
    /// </summary>
    public List<HeliumPlaylistFolder> GetSmartPlaylistFoldersSync()
    {
        var sql = PlaylistSqlRepository.GetSmartPlaylistFolders(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };
        var res = new List<HeliumPlaylistFolder>();
        using (var con = GetConnection)
        using (var r = ExecuteReader(sql, con, dbParameters))
        {
            while (r.Read())
            {
                var item = new HeliumPlaylistFolder
                {
                    FolderId = DbHelpers.GetDbInt(r, 0, -1),
                    FolderName = DbHelpers.GetDbStringSafe(r, 1),
                    ParentFolderId = DbHelpers.GetDbInt(r, 2, -1)
                };
                res.Add(item);
            }

            return res;
        }
    }

    /// <summary>
    /// Async twin of GetSmartPlaylistsSync, with the same catch-all logging. It passes 0 as the
    /// folder fallback where the sync version passes -1.
    /// </summary>
    public async Task<List<HeliumPlaylist>> GetSmartPlaylistsAsync()
    {
        var sql = PlaylistSqlRepository.GetSmartPlaylists(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

        var res = new List<HeliumPlaylist>();
        try
        {
            using (var con = GetConnection)
            await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
            {
                while (await r.ReadAsync())
                {
                    var item = new HeliumPlaylist
                    {
                        PlaylistId = await DbHelpers.GetDbIntAsync(r, 0, -1),
                        Name = await DbHelpers.GetDbStringAsync(r, 1),
                        FolderId = await DbHelpers.GetDbIntAsync(r, 2, 0),
                        Shared = DbHelpers.GetDbBool(r, 3),
                        UserId = HeliumGlobal.Instance.ActiveUserId
                    };
                    res.Add(item);
                }
            }
        }
        catch (Exception e)
        {
            Log.Error($"GetSmartPlaylists: sql:{sql}, ex:{e.Message}, st:{e.StackTrace}");
        }

        return res;
    }

    /// <summary>
    /// Stores a smart playlist's definition string as given. A folderId of 0 or less becomes NULL.
    /// Nothing marks the playlist state dirty.
    /// </summary>
    public void CreateSmartPlaylist(string name, string data, int folderId)
    {
        var sql = PlaylistSqlRepository.CreateSmartPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@name", name),
            new DatabaseParameter("@data", data),
            new DatabaseParameter("@folderid", folderId > 0 ? folderId : DBNull.Value),
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }

    /// <summary>
    /// Replaces only the definition data of an existing smart playlist. Its name and folder stay as
    /// they are.
    /// </summary>
    public void UpdateSmartPlaylist(int id, string data)
    {
        var sql = PlaylistSqlRepository.UpdateSmartPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@data", data), new DatabaseParameter("@plsid", id) };
        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }

    /// <summary>
    /// Async smart-folder read. The folder id falls back to -1 and the parent id to 0.
    /// </summary>
    public async Task<List<HeliumPlaylistFolder>> GetSmartPlaylistFoldersAsync()
    {
        var sql = PlaylistSqlRepository.GetSmartPlaylistFolders(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };
        var res = new List<HeliumPlaylistFolder>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                var item = new HeliumPlaylistFolder
                {
                    FolderId = await DbHelpers.GetDbIntAsync(r, 0, -1),
                    FolderName = await DbHelpers.GetDbStringAsync(r, 1),
                    ParentFolderId = await DbHelpers.GetDbIntAsync(r, 2, 0)
                };
                res.Add(item);
            }

            return res;
        }
    }

    /// <summary>
    /// Returns the stored definition, or null or empty unchanged when nothing is stored. Otherwise
    /// one text substitution is applied before returning.
    /// </summary>
    public async Task<string> GetSmartPlaylistByIdAsync(int id)
    {
        var sql = PlaylistSqlRepository.SmartPlaylistById(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", id) };
        string data = await ExecuteScalarAsync<string>(sql, dbParameters, null);
        if (string.IsNullOrEmpty(data))
        {
            return data;
        }

        // Rewrites the exact JSON fragment Name": "Bpm" to Name": "BPM", so definitions saved with
        // either spelling come back with the upper-case one. Fragments with different spacing are
        // left as they are.
        data = data.Replace("Name\": \"Bpm\"", "Name\": \"BPM\"");
        return data;
    }

    /// <summary>
    /// Returns the names of the smart folders under a folder, with 0 or less meaning the top level,
    /// read from column 0.
    /// </summary>
    public async Task<List<string>> GetSmpFoldersInFolderAsync(int folderId)
    {
        var sql = PlaylistSqlRepository.SmartPlaylistFolderNamesInFolder(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@folderid", folderId <= 0 ? DBNull.Value : folderId)
        };
        var res = new List<string>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                res.Add(await DbHelpers.GetDbStringAsync(r, 0));
            }
            return res;
        }
    }

    /// <summary>
    /// Smart-playlist counterpart of CreateFolder, with the same NULL mapping for top-level
    /// parents.
    /// </summary>
    public void CreateSmpFolder(string name, int parentFolder)
    {
        var sql = PlaylistSqlRepository.CreateSmartPlaylistFolder(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@name", name),
            new DatabaseParameter("@parentid", parentFolder > 0 ? parentFolder : DBNull.Value),
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };

        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }

    /// <summary>
    /// Same two-phase delete as DeleteFolderAsync, but the walk runs with isSmp true, so it uses
    /// the smart-playlist queries and deletes smart playlists and smart folders. It shares the same
    /// id sets, so it must not overlap with DeleteFolderAsync on the same instance.
    /// </summary>
    public async Task DeleteSmpFolderAsync(int folderId)
    {
        _folderIdList.Clear();
        _playlistIdList.Clear();
        await RecursePlaylistFolderAsync(folderId, true);

        foreach (var plsId in _playlistIdList)
        {
            await InternalDeleteSmartPlaylist(plsId);
        }

        foreach (var fdrId in _folderIdList)
        {
            await InternalDeleteSmartPlaylistFolder(fdrId);
        }
    }

    /// <summary>
    /// Deletes one smart playlist through the async helper on a new connection.
    /// </summary>
    private async Task InternalDeleteSmartPlaylist(int playlistId)
    {
        var sql = PlaylistSqlRepository.DeleteSmartPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@plsid", playlistId)
        };

        await ExecNonQueryAsync(sql, dbParameters);
    }

    private async Task InternalDeleteSmartPlaylistFolder(int playlistId)
    {
        var sql = PlaylistSqlRepository.DeleteSmartPlaylistFolder(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@plsid", playlistId)
        };

        await ExecNonQueryAsync(sql, dbParameters);
    }

    /// <summary>
    /// Sync single smart-playlist delete. Unlike DeletePlaylist, it does not set IsDirty.
    /// </summary>
    public void DeleteSmartPlaylist(int playlistId)
    {
        var sql = PlaylistSqlRepository.DeleteSmartPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@plsid", playlistId)
        };

        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }

    /// <summary>
    /// Renames a smart folder. The folder id is passed as given, with no NULL mapping.
    /// </summary>
    public void RenameSmartPlaylistFolder(int folderId, string name)
    {
        var sql = PlaylistSqlRepository.RenameSmartPlaylistFolder(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@name", name),
            new DatabaseParameter("@folderid", folderId)
        };
        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }

    /// <summary>
    /// Returns smart playlist names in a folder, with 0 or less meaning the top level.
    /// </summary>
    public async Task<List<string>> GetSmartPlaylistNamesInFolderAsync(int folderId)
    {
        var res = new List<string>();
        var sql = PlaylistSqlRepository.GetSmartPlaylistNamesInFolder(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@folderid", folderId <= 0 ? DBNull.Value : folderId)
        };
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                res.Add(await DbHelpers.GetDbStringAsync(r, 0));
            }
            return res;
        }
    }

    /// <summary>
    /// Renames a smart playlist on a new connection.
    /// </summary>
    public void RenameSmartPlaylist(int playlistId, string name)
    {
        var sql = PlaylistSqlRepository.RenameSmartPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@name", name),
            new DatabaseParameter("@plsid", playlistId)
        };

        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }

    /// <summary>
    /// Duplicates a smart playlist by reading its definition and name in two separate queries, then
    /// creating "Copy of" plus the name with the same definition in folderId. The
    /// GetSmartPlaylistByIdAsync substitution is not applied to the copied data.
    /// </summary>
    public void PasteSmartPlaylist(int playlistId, int folderId)
    {
        var sourceData = InternalGetSmartPlaylistById(playlistId);
        var sourceName = InternalGetSmartPlaylistNameById(playlistId);
        var newName = "Copy of " + sourceName;
        CreateSmartPlaylist(newName, sourceData, folderId);
    }

    /// <summary>
    /// Returns the raw stored definition through the sync scalar helper.
    /// </summary>
    private string InternalGetSmartPlaylistById(int playlistId)
    {
        var sql = PlaylistSqlRepository.GetSmartPlaylistById(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        return ExecuteScalarAsString(sql, dbParameters);
    }

    /// <summary>
    /// Returns the smart playlist's name. The sync paste path uses it; the async name lookup below
    /// runs the same SQL.
    /// </summary>
    private string InternalGetSmartPlaylistNameById(int playlistId)
    {
        var sql = PlaylistSqlRepository.GetSmartPlaylistNameById(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        return ExecuteScalarAsString(sql, dbParameters);
    }

    /// <summary>
    /// Moves a smart playlist, mapping a folderId of 0 or less to NULL for the top level.
    /// </summary>
    public void CutSmartPlaylist(int playlistId, int folderId)
    {
        var sql = PlaylistSqlRepository.MoveSmartPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@folderid", folderId <= 0 ? DBNull.Value : folderId),
            new DatabaseParameter("@plsid", playlistId)
        };
        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }

    /// <summary>
    /// Passes null as the fallback, so an unknown id yields null.
    /// </summary>
    public async Task<string> GetSmartPlaylistNameByIdAsync(int playlistId)
    {
        var sql = PlaylistSqlRepository.GetSmartPlaylistNameById(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        return await ExecuteScalarAsync<string>(sql, dbParameters, null);
    }

    /// <summary>
    /// Treats a smart playlist as existing exactly when its name lookup returns a non-empty string.
    /// </summary>
    public async Task<bool> SmartPlaylistExistsAsync(int playlistId)
    {
        var name = await GetSmartPlaylistNameByIdAsync(playlistId);
        return !string.IsNullOrEmpty(name);
    }

    /// <summary>
    /// Matches a regular playlist by name and folder, returning 0 when nothing matches. The folder
    /// id is bound as given, so a top-level playlist is not matched through a NULL here.
    /// </summary>
    public int GetPlaylistIdByAttributes(string name, int folderId)
    {
        var sql = PlaylistSqlRepository.GetPlaylistByAttributes(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@name", name),
            new DatabaseParameter("@folderid", folderId)
        };

        return ExecuteScalarAsInt(sql, dbParameters, 0);
    }
    #endregion Smart Playlists

    #region Adv. Methods
    /// <summary>
    /// Rewrites the playlist in random order. The old entries are deleted on their own connection
    /// before the transaction below opens. Each surviving id is then drawn without replacement and
    /// inserted with order ids 0, 1, 2 and so on.
    /// </summary>
    public async Task ShufflePlaylistAsync(int playlistId)
    {
        // Get detail ids for playlist
        var ids = await InternalGetDetailIdsForPlaylistAsync(playlistId);

        // next delete all rows for this playlist
        await DeleteEntriesFromPlaylist(playlistId);

        var orderId = 0;
        // Seeded from Environment.TickCount, so two shuffles started in the same tick produce the
        // same order.
        var r = new Random(Environment.TickCount);
        using (var con = GetConnection)
        {
            var existingDetailIds = await InternalGetExistingDetailIdsAsync(ids, con);
            // Filtering the list, not a set, keeps duplicate entries, so a track listed twice is
            // still listed twice after the shuffle.
            ids = ids.Where(existingDetailIds.Contains).ToList();

            var loop = ids.Count > 0;

            using (var trans = con.DatabaseConnection.BeginTransactionCompat())
            {
                while (loop)
                {
                    // Draws an index from 0 to Count-1. For example, [10, 20, 30] drawing 1
                    // inserts 20 at order 0 and leaves [10, 30] for the next draw.
                    var i = r.Next(ids.Count);
                    if (!(i >= 0 && i < ids.Count))
                    {
                        continue;
                    }

                    var tmp = ids[i];
                    if (ids.Count > 0)
                    {
                        ids.RemoveAt(i);
                    }
                    else
                    {
                        loop = false;
                    }

                    if (loop)
                    {
                        // insert one playlist track entry
                        try
                        {
                            // An insert failure is logged and the loop goes on, and the order id
                            // still advances, so a failed draw leaves a gap.
                            await InternalInsertPlaylistEntry(con, trans, playlistId, tmp, orderId);
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unable to update playlist (Shuffle): " + e.Message);
                        }
                    }

                    // The loop ends once every id has been drawn.
                    loop = ids.Count > 0;

                    orderId++;
                }

                try
                {
                    trans.Commit();
                }
                catch (Exception e)
                {
                    Log.Warning("Unable to commit playlist update (Shuffle): " + e.Message);
                    trans.Rollback();
                }
            }
        }
    }

    /// <summary>
    /// Rewrites the playlist in ascending BPM order. Ids not found in the track cache are dropped.
    /// Old entries are deleted outside the transaction, and new entries get order ids from 0 that
    /// advance only on successful inserts.
    /// </summary>
    public async Task SortByBpmAsync(int playlistId)
    {
        // Get detail ids for playlist
        var ids = await InternalGetDetailIdsForPlaylistAsync(playlistId);

        // next delete all rows for this playlist
        await DeleteEntriesFromPlaylist(playlistId);

        var newList = new List<HeliumTrack>();
        foreach (var t in ids)
        {
            // The cache lookup decides which tracks survive; a null from GetById drops that entry.
            var track = _heliumTracksCache.GetById(t);
            if (track != null)
            {
                newList.Add(track);
            }
        }

        // OrderBy is a stable sort, so tracks with equal BPM keep their original playlist order.
        var sortedTracks = newList.OrderBy(x => x.Bpm).ToList();

        var orderId = 0;
        using (var con = GetConnection)
        {
            // Pre-validate: bulk check which DetailIds actually exist in tblDetail
            var existingDetailIds = await InternalGetExistingDetailIdsAsync(sortedTracks.Select(x => x.DetailId).ToList(), con);

            using (var trans = con.DatabaseConnection.BeginTransactionCompat())
            {
                foreach (var detail in sortedTracks)
                {
                    // Skip tracks that don't exist in tblDetail (avoid FK violation)
                    if (!existingDetailIds.Contains(detail.DetailId))
                    {
                        Log.Warning($"SortByBpmAsync: skipping DetailId {detail.DetailId} — no longer exists");
                        continue;
                    }

                    try
                    {
                        // The order id is incremented only after a successful insert, so skipped
                        // or failed entries leave no gap.
                        await InternalInsertPlaylistEntry(con, trans, playlistId, detail.DetailId, orderId);
                        orderId++;
                    }
                    catch (Exception e)
                    {
                        Log.Warning("Unable to update playlist (Shuffle): " + e.Message);
                    }
                }

                try
                {
                    trans.Commit();
                }
                catch (Exception e)
                {
                    Log.Warning("Unable to commit playlist update (SortByBpm): " + e.Message);
                    trans.Rollback();
                }
            }
        }
    }

    /// <summary>
    /// Inserts one entry inside the caller's transaction, stamped with the current local time.
    /// Shuffle and BPM sort use it.
    /// </summary>
    private async Task InternalInsertPlaylistEntry(Connection con, IDbTransaction trans, int playlistId, int detailId, int orderId)
    {
        var sql = PlaylistSqlRepository.InsertPlaylistTrack(Connection.DatabaseType);

        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@plsid", playlistId),
            new DatabaseParameter("@detailid", detailId),
            new DatabaseParameter("@orderid", orderId),
            new DatabaseParameter("@added", DateTime.Now)
        };

        await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParameters, trans);
    }

    /// <summary>
    /// Returns the playlist's detail ids in query order, duplicates included, with -1 as the
    /// fallback. Shuffle, sort, dedupe and insert-at-position all start from this list.
    /// </summary>
    private async Task<List<int>> InternalGetDetailIdsForPlaylistAsync(int playlistId)
    {
        var sql = PlaylistSqlRepository.GetDetailIdsForPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        var res = new List<int>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                res.Add(await DbHelpers.GetDbIntAsync(r, 0, -1));
            }
            return res;
        }
    }

    /// <summary>
    /// Deletes every entry of the playlist on its own connection. Shuffle and BPM sort run it
    /// before opening their transaction.
    /// </summary>
    private async Task DeleteEntriesFromPlaylist(int playlistId)
    {
        var sql = PlaylistSqlRepository.DeleteEntriesFromPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        await ExecNonQueryAsync(sql, dbParameters);
    }

    /// <summary>
    /// Lists the playlists that contain a detail id. The flag picks between two queries; when it is
    /// false, the query named for excluding now playing is used.
    /// </summary>
    public async Task<List<PlaylistContainer>> PlaylistsForItemAsync(int detailId, bool includeNowPlaying)
    {
        var sql = includeNowPlaying ? PlaylistSqlRepository.PlaylistsForItem(Connection.DatabaseType) :
            PlaylistSqlRepository.PlaylistsForItemNoNowplaying(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@detailid", detailId) };
        var res = new List<PlaylistContainer>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                res.Add(new PlaylistContainer
                {
                    Id = await DbHelpers.GetDbIntAsync(r, 0, -1),
                    Name = await DbHelpers.GetDbStringAsync(r, 1)
                });
            }
            return res;
        }
    }

    /// <summary>
    /// Removes every occurrence of detailid, then rewrites the remaining entries in their previous
    /// order with order ids from 0. For example, [5, 7, 5, 9] minus 5 becomes [7, 9] at orders 0
    /// and 1. The clear and re-insert share one transaction, and every Added time is reset to now.
    /// </summary>
    public async Task RemoveFileFromPlaylistAsync(int playlistId, int detailid)
    {
        var list = await InternalGetTracksForPlaylist(playlistId); // get all files for playlist
        // RemoveAll takes out every matching row, not just the first.
        list.RemoveAll(x => x.DetailId == detailid); // remove file

        // fix the ordering from 0 and up again
        var counter = 0;
        foreach (var t in list)
        {
            t.OrderId = counter;
            counter++;
        }

        var idlist = new List<int>();
        foreach (var item in list)
        {
            idlist.Add(item.DetailId);
        }
        using (var con = GetConnection)
        {
            using (var trans = con.DatabaseConnection.BeginTransactionCompat())
            {
                try
                {
                    // A failure in this delete reaches the catch block and rolls the transaction
                    // back. Insert failures inside the next call are swallowed there and do not.
                    await InternalDeleteFromEntities(con, trans, playlistId);
                    AddTracksFromDetailIdsWithTransaction(playlistId, idlist, con.DatabaseConnection, trans);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    Log.Warning("RemoveFileFromPlaylist exception: " + e.Message + "\n" + e.StackTrace);
                    trans.Rollback();
                }
            }
        }

        _heliumPlaylistState.IsDirty = true;
    }

    /// <summary>
    /// Clears all entries inside the given transaction, so a rollback restores them.
    /// </summary>
    private async Task InternalDeleteFromEntities(Connection con, IDbTransaction trans, int playlistId)
    {
        var sql = PlaylistSqlRepository.ClearPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParameters, trans);
    }

    /// <summary>
    /// Reads the playlist's entries as pairs of detail id (column 0) and order id (column 1), with
    /// -1 as the fallback for both.
    /// </summary>
    private async Task<List<PlaylistHelper>> InternalGetTracksForPlaylist(int playlistId)
    {
        var sql = PlaylistSqlRepository.GetEntitiesForPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        var res = new List<PlaylistHelper>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                res.Add(new PlaylistHelper
                {
                    DetailId = await DbHelpers.GetDbIntAsync(r, 0, -1),
                    OrderId = await DbHelpers.GetDbIntAsync(r, 1, -1)
                });
            }
        }
        return res;
    }

    /// <summary>
    /// Keeps the first occurrence of each detail id and rewrites the playlist. Clearing happens
    /// before the transaction, on its own connection. Missing ids still use up a position, and all
    /// Added times are reset.
    /// </summary>
    public async Task RemoveDuplicatesAsync(int playlistId)
    {
        var ids = await InternalGetDetailIdsForPlaylistAsync(playlistId);
        // Distinct keeps first-seen order: [4, 2, 4, 3, 2] becomes [4, 2, 3].
        var newList = ids.Distinct().ToList();

        await InternalDeletePlaylistDuplicates(playlistId);

        var orderId = 0;
        var sql = PlaylistSqlRepository.InsertPlaylistTrack(Connection.DatabaseType);

        using (var con = GetConnection)
        {
            var existingDetailIds = await InternalGetExistingDetailIdsAsync(newList, con);

            using (var trans = con.DatabaseConnection.BeginTransactionCompat())
            {
                foreach (var detailid in newList)
                {
                    // Skip tracks that don't exist in tblDetail (avoid FK violation)
                    if (!existingDetailIds.Contains(detailid))
                    {
                        Log.Warning($"RemoveDuplicatesAsync: skipping DetailId {detailid} — no longer exists");
                        // Advancing here keeps each remaining id at its position in the
                        // de-duplicated list.
                        orderId++;
                        continue;
                    }

                    try
                    {
                        var dbParameters = new List<DatabaseParameter>
                        {
                            new DatabaseParameter("@plsid", playlistId),
                            new DatabaseParameter("@detailid", detailid),
                            new DatabaseParameter("@orderid", orderId),
                            new DatabaseParameter("@added", DateTime.Now)
                        };
                        await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParameters, trans);
                    }
                    catch (Exception e)
                    {
                        Log.Warning("Could not insert entry to playlist: " + e.Message);
                    }

                    orderId++;
                }

                try
                {
                    trans.Commit();
                }
                catch (Exception e)
                {
                    Log.Warning("Unable to commit playlist update (RemoveDuplicates): " + e.Message);
                    trans.Rollback();
                }
            }
        }
        _heliumPlaylistState.IsDirty = true;
    }

    /// <summary>
    /// Despite its name, runs the ClearPlaylist SQL, removing every entry of the playlist.
    /// RemoveDuplicatesAsync and KeyMixAsync rely on it to empty the playlist before rewriting it.
    /// </summary>
    private async Task InternalDeletePlaylistDuplicates(int playlistId)
    {
        var sql = PlaylistSqlRepository.ClearPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        await ExecNonQueryAsync(sql, dbParameters);
    }

    /// <summary>
    /// Returns the playlist's entry count from a scalar query, or 0 when the query yields nothing.
    /// </summary>
    public int ItemsInPlaylist(int playlistId)
    {
        var sql = PlaylistSqlRepository.GetItemsForPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        return ExecuteScalarAsInt(sql, dbParameters, 0);
    }

    /// <summary>
    /// Returns the regular folder's name through the sync scalar string helper.
    /// </summary>
    public string GetPlaylistFolderNameById(int folderId)
    {
        var sql = PlaylistSqlRepository.GetPlaylistFolderNameByFolderId(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@folderid", folderId) };
        return ExecuteScalarAsString(sql, dbParameters);
    }

    /// <summary>
    /// Same lookup for a smart playlist folder.
    /// </summary>
    public string GetSmpFolderNameById(int folderId)
    {
        var sql = PlaylistSqlRepository.GetSmartPlaylistFolderNameByFolderId(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@folderid", folderId) };
        return ExecuteScalarAsString(sql, dbParameters);
    }

    /// <summary>
    /// Stores 1 when locking and NULL, not 0, when unlocking. The readers above treat only 1 as
    /// locked.
    /// </summary>
    public void LockPlaylist(int playlistId, bool isLocked)
    {
        var sql = PlaylistSqlRepository.LockUnlockPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@locked", isLocked ? 1 : DBNull.Value),
            new DatabaseParameter("@plsid", playlistId)
        };
        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }

    /// <summary>
    /// Uses the same 1 or NULL encoding for the shared flag. Readers compare against 1, so NULL
    /// reads back as not shared.
    /// </summary>
    public void SharePlaylist(int playlistId, bool isShared)
    {
        var sql = PlaylistSqlRepository.SharePlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@shared", isShared ? 1 : DBNull.Value),
            new DatabaseParameter("@plsid", playlistId)
        };
        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }

    /// <summary>
    /// Reorders the playlist harmonically from startKey. Any track without a key throws
    /// HarmonicMixerKeysMissingException before anything is deleted, so the playlist stays as it
    /// was. Otherwise the entries are cleared, HarmonicMixer builds the new order, and it is
    /// inserted from order 0.
    /// </summary>
    public async Task<HarmonicMixResultHolder> KeyMixAsync(int playlistId, string startKey, bool ramping)
    {
        // Get tracks with keys and tempo
        var tracks = await InternalGetHarmonicTracks(playlistId);

        // Checks the key from the HarmonicMix query for every track, so a single track with a null
        // or empty key stops the whole mix.
        if (tracks.Count(x => string.IsNullOrEmpty(x.InitialKey)) > 0)
        {
            throw new HarmonicMixerKeysMissingException();
        }

        // Clear playlist entries
        await InternalDeletePlaylistDuplicates(playlistId);

        // ramping selects GetSuggestedListRamping instead of GetSuggestedList. GotGaps and
        // FailingKey are read from the same mixer instance after the list is built.
        var harmonicMixer = new HarmonicMixer();
        var suggestedList = ramping ?
            harmonicMixer.GetSuggestedListRamping(tracks, startKey) :
            harmonicMixer.GetSuggestedList(tracks, startKey);

        // Add result to playlist
        await InternalAddTracksToPlaylist(playlistId, suggestedList);
        _heliumPlaylistState.IsDirty = true;
        // Reports whether the mixer found gaps and which key failed, as set during the suggestion
        // call above.
        return new HarmonicMixResultHolder { HasGaps = harmonicMixer.GotGaps, FailingKey = harmonicMixer.FailingKey };
    }

    /// <summary>
    /// Builds lightweight tracks with only DetailId, InitialKey and Bpm from the HarmonicMix query,
    /// which is all the mixer receives.
    /// </summary>
    private async Task<List<HeliumTrack>> InternalGetHarmonicTracks(int playlistId)
    {
        var sql = PlaylistSqlRepository.HarmonicMix(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        var tracks = new List<HeliumTrack>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                tracks.Add(new HeliumTrack
                {
                    DetailId = await DbHelpers.GetDbIntAsync(r, 0, -1),
                    InitialKey = await DbHelpers.GetDbStringAsync(r, 1),
                    Bpm = await DbHelpers.GetDbIntAsync(r, 2, -1)
                });
            }
        }
        return tracks;
    }

    /// <summary>
    /// Writes the mixer's list with order ids from 0. Missing ids still use up a position, failed
    /// inserts are logged, and the commit is always attempted.
    /// </summary>
    private async Task InternalAddTracksToPlaylist(int playlistId, List<HeliumTrack> tracks)
    {
        var sql = PlaylistSqlRepository.InsertPlaylistTrack(Connection.DatabaseType);

        var orderId = 0;
        using (var con = GetConnection)
        {
            var existingDetailIds = await InternalGetExistingDetailIdsAsync(tracks.Select(x => x.DetailId).ToList(), con);

            using (var trans = con.DatabaseConnection.BeginTransactionCompat())
            {
                foreach (var track in tracks)
                {
                    if (!existingDetailIds.Contains(track.DetailId))
                    {
                        Log.Warning($"InternalAddTracksToPlaylist: skipping DetailId {track.DetailId} — no longer exists");
                        orderId++;
                        continue;
                    }

                    try
                    {
                        var dbParameters = new List<DatabaseParameter>
                        {
                            new DatabaseParameter("@plsid", playlistId),
                            new DatabaseParameter("@detailid", track.DetailId),
                            new DatabaseParameter("@orderid", orderId),
                            new DatabaseParameter("@added", DateTime.Now)
                        };
                        await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParameters, trans);
                    }
                    catch (Exception e)
                    {
                        Log.Warning("Could not insert entry to playlist: " + e.Message);
                    }

                    orderId++;
                }

                try
                {
                    trans.Commit();
                }
                catch (Exception e)
                {
                    Log.Warning("Unable to commit playlist update (KeyMix): " + e.Message);
                    trans.Rollback();
                }
            }
        }
    }

    /// <summary>
    /// Returns the folder id of a playlist through the async scalar helper, with no explicit
    /// fallback.
    /// </summary>
    public async Task<int> GetPlaylistFolderByPlaylistIdAsync(int id)
    {
        var sql = PlaylistSqlRepository.GetPlaylistFolderByPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", id) };
        return await ExecuteScalarAsIntAsync(sql, dbParameters);
    }

    /// <summary>
    /// Returns the first matching row, or null when none matches, with the active user bound as a
    /// parameter. UserId is set to the active user, not read from the row, and Created is not
    /// filled.
    /// </summary>
    public async Task<HeliumPlaylist> GetPlaylistByIdAsync(int id)
    {
        HeliumPlaylist res = null;
        var sql = PlaylistSqlRepository.GetPlaylistById(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@plsid", id),
            new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
        };
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                res = new HeliumPlaylist
                {
                    Count = await DbHelpers.GetDbIntAsync(r, 0, -1),
                    PlaylistId = await DbHelpers.GetDbIntAsync(r, 1, -1),
                    Name = await DbHelpers.GetDbStringAsync(r, 2),
                    FolderId = await DbHelpers.GetDbIntAsync(r, 3, -1),
                    IsLocked = await DbHelpers.GetDbIntAsync(r, 4, -1) == 1,
                    Shared = await DbHelpers.GetDbIntAsync(r, 5, -1) == 1,
                    UserId = HeliumGlobal.Instance.ActiveUserId
                };
                // Only the first row is used; any further rows are ignored.
                break;
            }
            return res;
        }
    }

    /// <summary>
    /// Returns column 0 of each row from the GetKeysForPlaylist query, as strings, in query order.
    /// </summary>
    public async Task<List<string>> GetKeysForPlaylistAsync(int playlistId)
    {
        var sql = PlaylistSqlRepository.GetKeysForPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        var res = new List<string>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, dbParameters))
        {
            while (await r.ReadAsync())
            {
                res.Add(await DbHelpers.GetDbStringAsync(r, 0));
            }
            return res;
        }
    }

    /// <summary>
    /// Same operation as CutPlaylist, including the NULL mapping for top-level folders.
    /// </summary>
    public void MovePlaylistToFolder(int playlistId, int folderId)
    {
        CutPlaylist(playlistId, folderId);
    }

    /// <summary>
    /// Splices the given tracks into the current entries at position, then rewrites the whole
    /// playlist. position is clamped into [0, Count]; with 3 entries, -2 becomes 0 and 10 becomes
    /// 3, which appends. Rewritten entries lose their Added times because the new tracks carry
    /// none.
    /// </summary>
    public async Task InsertTracksToPlaylistAsync(int playlistId, List<HeliumTrack> tracks, int position)
    {
        var currentItems = await InternalGetDetailIdsForPlaylistAsync(playlistId);

        if (position < 0)
        {
            position = 0;
        }

        // Count itself is a valid index for InsertRange and means append.
        if (position > currentItems.Count)
        {
            position = currentItems.Count;
        }

        // The inserted detail ids are spliced in, in the order of the tracks list.
        currentItems.InsertRange(position, tracks.Select(x => x.DetailId));

        // delete old entries
        ClearPlaylist(playlistId);

        // add all entries again
        await AddTracksToPlaylistAsync(playlistId, currentItems.Select(x => new HeliumTrack { DetailId = x }).ToList());

        // AddTracksToPlaylistAsync has already set the flag; this repeats it.
        _heliumPlaylistState.IsDirty = true;
    }

    /// <summary>
    /// Replaces all entries with trackIds, keeping each holder's Added time. The clear commits on
    /// its own, before the add's transaction begins.
    /// </summary>
    public async Task UpdatePlaylistFromTracksAsync(int playlistId, List<IdAddedDateHolder> trackIds)
    {
        ClearPlaylist(playlistId);
        await AddTracksToPlaylistAsync(playlistId, trackIds.Select(x => new HeliumTrack { DetailId = x.Id, Added = x.Added }).ToList());
        _heliumPlaylistState.IsDirty = true;
    }

    public void ShareSmartPlaylist(int playlistId, bool isShared)
    {
        var sql = PlaylistSqlRepository.ShareSmartPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@shared", isShared ? 1 : DBNull.Value),
            new DatabaseParameter("@playlistid", playlistId)
        };
        ExecNonQueryUsingNewConnection(sql, dbParameters);
    }

    /// <summary>
    /// Replaces all entries inside a single transaction. If any insert fails, the clear is rolled
    /// back as well, so the previous entries stay. Returns true only when every insert and the
    /// commit succeeded. IsDirty is set in every case.
    /// </summary>
    public bool UpdatePlaylistWithFallback(int playlistId, List<IdAddedDateHolder> tracks)
    {
        bool res;

        using (var con = GetConnection)
        {
            using (var trans = con.DatabaseConnection.BeginTransactionCompat())
            {
                // Clearing inside the transaction lets a rollback restore the old rows.
                InternalClearPlaylistForFallback(playlistId, con, trans);
                // Returns false on the first failed insert, which sends control to the rollback
                // branch.
                res = InternalInsertTracksForFallback(tracks, playlistId, con, trans);

                if (res)
                {
                    try
                    {
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        Log.Warning("Unable to commit playlist update (UpdatePlaylistWithFallback): " + ex.Message);
                        trans.Rollback();
                        res = false;
                    }
                }
                else
                {
                    trans.Rollback();
                }
            }
        }

        _heliumPlaylistState.IsDirty = true;
        return res;
    }

    /// <summary>
    /// Runs the ClearPlaylist SQL on the raw DatabaseConnection inside the given transaction.
    /// </summary>
    private void InternalClearPlaylistForFallback(int playlistId, Connection con, IDbTransaction trans)
    {
        var sql = PlaylistSqlRepository.ClearPlaylist(Connection.DatabaseType);
        var dbParameters = new List<DatabaseParameter> { new DatabaseParameter("@plsid", playlistId) };
        ExecuteNonQueryUsingSpecificCon(sql, con.DatabaseConnection, dbParameters, trans);
    }

    /// <summary>
    /// Inserts each holder whose id still exists, with order ids from 0 that advance only after
    /// success. A missing id is skipped without failing the batch. The first exception stops the
    /// loop and returns false.
    /// </summary>
    private bool InternalInsertTracksForFallback(List<IdAddedDateHolder> tracks, int playlistId, Connection con, IDbTransaction trans)
    {
        var sql = PlaylistSqlRepository.InsertPlaylistTrack(Connection.DatabaseType);
        var existingDetailIds = InternalGetExistingDetailIds(tracks.Select(x => x.Id).ToList(), con);
        var res = true;
        var orderId = 0;
        foreach (var track in tracks)
        {
            if (!existingDetailIds.Contains(track.Id))
            {
                Log.Warning($"InternalInsertTracksForFallback: skipping DetailId {track.Id} — no longer exists");
                // Skipping here consumes no order id, so the written entries stay consecutive.
                continue;
            }

            try
            {
                var added = track.Added ?? DateTime.Now;
                var dbParameters = new List<DatabaseParameter>
                {
                    new DatabaseParameter("@plsid", playlistId),
                    new DatabaseParameter("@detailid", track.Id),
                    new DatabaseParameter("@orderid", orderId),
                    new DatabaseParameter("@added", added)
                };
                ExecuteNonQueryUsingSpecificCon(sql, con.DatabaseConnection, dbParameters, trans);
                orderId++;
            }
            catch (Exception e)
            {
                Log.Warning("Error adding to playlist: " + e.Message + "\nst:" + e.StackTrace);
                res = false;
                // Stopping at the first error avoids further inserts into a transaction that the
                // caller will roll back.
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// Maps each playlist id to the set of detail ids it contains, across all playlists, with no
    /// parameters bound. A track listed twice in one playlist appears once in its set.
    /// </summary>
    public async Task<Dictionary<int, HashSet<int>>> GetAllEntriesAsync()
    {
        var sql = PlaylistSqlRepository.GetAllPlaylistDetailIds(Connection.DatabaseType);
        var result = new Dictionary<int, HashSet<int>>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, null, (IDbTransaction)null))
        {
            while (await r.ReadAsync())
            {
                var playlistId = await DbHelpers.GetDbIntAsync(r, 0, -1);
                var detailId = await DbHelpers.GetDbIntAsync(r, 1, -1);

                if (!result.ContainsKey(playlistId))
                {
                    result[playlistId] = new HashSet<int>();
                }

                // The set is created when a playlist id is first seen, so every key has at least
                // one detail id.
                result[playlistId].Add(detailId);
            }

            return result;
        }
    }

    /// <summary>
    /// Returns every row as a playlist/detail pair, duplicates included, unlike GetAllEntriesAsync,
    /// which collapses them into sets.
    /// </summary>
    public async Task<List<PlaylistLookup>> GetAllPlaylistLookupsAsync()
    {
        var sql = PlaylistSqlRepository.GetAllPlaylistLookup(Connection.DatabaseType);
        var result = new List<PlaylistLookup>();
        using (var con = GetConnection)
        await using (var r = await ExecuteReaderAsync(sql, con, null, (IDbTransaction)null))
        {
            while (await r.ReadAsync())
            {
                var playlistId = await DbHelpers.GetDbIntAsync(r, 0, -1);
                var detailId = await DbHelpers.GetDbIntAsync(r, 1, -1);
                result.Add(new PlaylistLookup(playlistId, detailId));
            }

            return result;
        }
    }
    #endregion Adv. Methods
}
