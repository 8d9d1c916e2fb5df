// ReSharper disable CheckNamespace

using Helium.App.Models;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Helium.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using Helium.Dal.Core;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Interfaces;
using Helium.Models;
using Helium.App.Models.Types;

namespace Helium.Dal.Repositories
{
    /// <summary>
    /// Data access for playlists, playlist folders, smart playlists (stored in tblSmps) and
    /// smart-playlist folders, built on RepositoryBase. Every statement is SQL text put together
    /// with string.Format. Many reads and inserts are scoped to HeliumGlobal.Instance.ActiveUserId,
    /// but the lookups by id and by parent folder are not. Most methods are a single statement. The
    /// delete, shuffle, duplicate-removal and file-removal methods read rows first and then write
    /// them back in several steps.
    /// </summary>
    public class PlaylistRepository : RepositoryBase, IPlaylistDal
    {
        /// <summary>
        /// Ids of the playlists or smart playlists found while RecursePlaylistFolder walks a folder
        /// subtree. It is a HashSet, so an id reached twice is stored once. DeleteFolder and
        /// DeleteSmpFolder clear it before each walk, so ids from an earlier delete never carry
        /// over.
        /// </summary>
        private readonly HashSet<int> _playlistIdList = new HashSet<int>();

        /// <summary>
        /// Ids of every folder visited by RecursePlaylistFolder, including the starting folder. It
        /// shares its clearing rule with _playlistIdList, and the two delete methods read both sets
        /// after the walk.
        /// </summary>
        private readonly HashSet<int> _folderIdList = new HashSet<int>();

        /// <summary>
        /// The log is given this class name so its entries can be told apart from those of other
        /// repositories that share the same logger.
        /// </summary>
        public PlaylistRepository(IConnection connection, ILog log, IExtendedLogging extendedLogging) : base(connection, log, extendedLogging)
        {
            log.SetClassName("PlaylistRepository");
        }

        /// <summary>
        /// Returns the active user's non-system playlists with their entry counts. The RIGHT JOIN
        /// keeps playlists that have no entries, and count of tblEntries.Playlist_id skips the
        /// NULLs that join produces. For example, a playlist with three entries yields Count 3, and
        /// an empty one still yields a row with Count 0.
        /// </summary>
        public List<HeliumPlaylist> GetPlaylists()
        {
            var playlists = new List<HeliumPlaylist>();

            var sql = string.Format("SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id " +
                                    "FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id " +
                                    "WHERE System= 0 AND User_Id = {0} " +
                                    "GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id", HeliumGlobal.Instance.ActiveUserId);

            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    var playlist = new HeliumPlaylist
                    {
                        Count = DbHelpers.GetDbInt(reader, 0),
                        PlaylistId = DbHelpers.GetDbInt(reader, 1),
                        Name = DbHelpers.GetDbString(reader, 2),
                        FolderId = DbHelpers.GetDbInt(reader, 3)
                    };
                    playlists.Add(playlist);
                }
            }

            return playlists;
        }

        /// <summary>
        /// Returns the flat list of the active user's playlist folders. Callers rebuild the tree
        /// from ParentFolderId.
        /// </summary>
        public List<HeliumPlaylistFolder> GetPlaylistFolders()
        {
            var folders = new List<HeliumPlaylistFolder>();

            var sql = string.Format("SELECT Folder_Id, Folder_Name, Folder_parent_id FROM tblPlaylistFolders WHERE User_Id={0}", HeliumGlobal.Instance.ActiveUserId);
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    var folder = new HeliumPlaylistFolder
                    {
                        FolderId = DbHelpers.GetDbInt(reader, 0),
                        FolderName = DbHelpers.GetDbString(reader, 1),
                        ParentFolderId = DbHelpers.GetDbInt(reader, 2)
                    };
                    folders.Add(folder);
                }
            }

            return folders;
        }

        /// <summary>
        /// Returns detail ids in playlist order (Order_ID). The inner join on tblRating filtered by
        /// the active user means a track only comes back if that user has a rating row for it.
        /// </summary>
        public List<int> GetTrackIdsForPlaylist(int playlistId)
        {
            var trackList = new List<int>();

            string sql;

            sql = string.Format(
                "SELECT tblDetail.Detail_id FROM tblDetail INNER JOIN tblEntries ON tblDetail.Detail_ID = tblEntries.Detail_ID INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblEntries.Playlist_id={0}) AND (tblRating.User_ID = {1}) ORDER BY tblEntries.Order_ID", playlistId, HeliumGlobal.Instance.ActiveUserId);

            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    trackList.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }

            return trackList;
        }

        /// <summary>
        /// Creates a playlist for the active user and returns its new id. A parentFolder of zero or
        /// less stores SQL NULL, which places the playlist at top level.
        /// </summary>
        public int CreatePlaylist(string name, int parentFolder)
        {
            // make new playlist
            var folderId = "NULL";
            if (parentFolder > 0)
                folderId = parentFolder.ToString();

            var sql =
                string.Format(
                    "INSERT INTO tblPlaylists (Name, System, User_Id, folder_id) VALUES ({0}, 0, {1}, {2})",
                    DbHelpers.QuotedArg(name), HeliumGlobal.Instance.ActiveUserId, folderId);

            // The insert does not return the new id, so it is found afterwards as the highest
            // Playlist_Id with this name for this user. This relies on the new row having the
            // largest id among same-named playlists.
            ExecuteNonQuery(sql);

            // select new playlist so we can return the id to the caller.
            sql = string.Format("SELECT Max(Playlist_Id) FROM tblPlaylists WHERE Name={0} AND User_Id={1}", DbHelpers.QuotedArg(name), HeliumGlobal.Instance.ActiveUserId);

            var obj = ExecuteScalar(sql);

            // SQLite returns the id as an Int64.
            return System.Convert.ToInt32(obj);

        }


        /// <summary>
        /// Appends tracks after the playlist's current last entry. It reads the highest Order_ID
        /// and the number of entries, then numbers the new rows from the next free position upward.
        /// </summary>
        public void AddTracksToPlaylist(int playlistId, List<Helium.App.Models.Types.HeliumTrack> tracks)
        {
            var sql = string.Format("SELECT Max(Order_ID) FROM tblEntries WHERE playlist_id={0}", playlistId);
            var obj = ExecuteScalar(sql);
            sql = string.Format("select count(entry_id) FROM tblEntries WHERE playlist_id={0}", playlistId);
            var entryId = ExecuteScalarAsInt(sql, -1);
            var orderId = 0;

            // An empty playlist gives NULL for Max, so numbering starts at 0.
            if (obj is System.DBNull)
                orderId = 0;
            else
                orderId = (int)obj;

            // A Max of 0 is ambiguous: it can mean an empty playlist or a single entry at order 0.
            // The count tells the two apart. For example, one entry at order 0 gives Max 0 and
            // count 1, so numbering starts at 1. Orders 0, 1 and 2 give Max 2, so numbering starts
            // at 3. No entries at all keeps the start at 0.
            if ((orderId == 0) && (entryId > 0))
                ++orderId;
            else if (orderId > 0)
                ++orderId;

            Log.Info("*** AddTracksToPlaylist: " + orderId);
            var idx = orderId;
            foreach (var track in tracks)
            {
                sql = string.Format("INSERT INTO tblEntries (Playlist_Id, Detail_Id, Order_Id) VALUES ({0}, {1}, {2})", playlistId, track.DetailId, idx);
                ExecuteNonQuery(sql);
                idx += 1;
                // By this point idx has already been advanced, so the logged number is the order
                // id the next track will get, not the one just inserted.
                Log.Info("*** AddTracksToPlaylist: " + idx + " sql: " + sql);
            }
        }

        /// <summary>
        /// Same NULL-for-top-level rule as CreatePlaylist, applied to the folder's parent. Nothing
        /// is returned, so callers that need the new folder's id must look it up.
        /// </summary>
        public void CreateFolder(string name, int parentFolder)
        {
            var folderId = "NULL";
            if (parentFolder > 0)
                folderId = parentFolder.ToString();

            var sql =
                string.Format(
                    "INSERT INTO tblPlaylistFolders (Folder_name, folder_parent_id, User_id) VALUES ({0},{1},{2})",
                    DbHelpers.QuotedArg(name), folderId, HeliumGlobal.Instance.ActiveUserId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Walks a folder subtree depth-first, filling the two id sets. isSmp switches every query
        /// from the playlist tables to the smart-playlist tables. The items in the folder are
        /// filtered by the active user, but the child-folder query is not.
        /// </summary>
        private void RecursePlaylistFolder(int folderId, bool isSmp)
        {
            _folderIdList.Add(folderId);

            string sql;
            if (!isSmp)
            {
                sql = string.Format(
                    "SELECT Playlist_ID, Name, Comment, Shared FROM tblPlaylists WHERE (folder_id ={0}) AND (system=0) and (user_id={1}) ORDER BY Name",
                    folderId, HeliumGlobal.Instance.ActiveUserId);
            }
            else
            {
                sql = string.Format(
                    "SELECT SMP_ID, Name, Comment, Shared FROM tblSmps WHERE (folder_id ={0}) and (user_id={1}) ORDER BY Name",
                    folderId, HeliumGlobal.Instance.ActiveUserId);
            }

            // An explicit connection from GetConnection is opened and disposed around each reader.
            using (Connection conn = GetConnection)
            {
                using (DbDataReader reader = base.ExecuteReader(sql, conn))
                {
                    while (reader.Read())
                    {
                        var playlistId = DbHelpers.GetDbInt(reader, 0);
                        _playlistIdList.Add(playlistId);
                    }
                }
            }

            if (!isSmp)
            {
                sql = string.Format("SELECT folder_id, folder_name FROM tblPlaylistFolders WHERE folder_parent_id={0} ORDER BY folder_name", folderId);
            }
            else
            {
                sql = string.Format("SELECT folder_id, folder_name FROM tblSmpFolders WHERE folder_parent_id={0} ORDER BY folder_name", folderId);
            }

            // Child ids are collected into a local set, and the reader and connection are closed
            // before recursing. This way no reader stays open while the nested calls run their own
            // queries.
            var folderIds = new HashSet<int>();

            using (Connection conn = GetConnection)
            {
                using (DbDataReader reader = ExecuteReader(sql, conn))
                {
                    while (reader.Read())
                    {
                        var folder_id = DbHelpers.GetDbInt(reader, 0);
                        folderIds.Add(folder_id);
                    }
                }
            }

            foreach (var folder_id in folderIds)
            {
                RecursePlaylistFolder(folder_id, isSmp);
            }
        }

        /// <summary>
        /// Deletes a folder, every folder below it and the playlists inside them. All ids are
        /// collected first and only then deleted, playlists before folders. Rows in tblEntries are
        /// not touched here.
        /// </summary>
        public void DeleteFolder(int folderId)
        {
            _folderIdList.Clear();
            _playlistIdList.Clear();
            RecursePlaylistFolder(folderId, false);

            foreach (var playlist_id in _playlistIdList)
            {
                var sql = string.Format("DELETE FROM tblPlaylists WHERE playlist_id={0}", playlist_id);
                ExecuteNonQuery(sql);
            }

            foreach (var folder_id in _folderIdList)
            {
                var sql = string.Format("DELETE FROM tblPlaylistFolders WHERE folder_id={0}", folder_id);
                ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// Removes only the tblPlaylists row. The playlist's tblEntries rows are not deleted by
        /// this method.
        /// </summary>
        public void DeletePlaylist(int playlistId)
        {
            var sql = string.Format("DELETE FROM tblPlaylists WHERE playlist_id={0}", playlistId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Returns the names of the direct child folders. A folderId of zero or less becomes IS
        /// NULL, because "= NULL" never matches in SQL. For example, 7 gives "folder_parent_id =7",
        /// while 0 gives "folder_parent_id IS NULL". The query is not filtered by user.
        /// </summary>
        public List<string> GetFoldersInFolder(int folderId)
        {
            var folderExpr = "=" + folderId;
            if (folderId <= 0)
                folderExpr = "IS NULL";

            var folders = new List<string>();
            var sql = string.Format("SELECT folder_name FROM tblPlaylistFolders WHERE folder_parent_id {0}", folderExpr);
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    folders.Add(DbHelpers.GetDbString(reader, 0));
                }
            }
            return folders;
        }
        
        public void RenamePlaylistFolder(int folderId, string name)
        {
            var sql = string.Format("UPDATE tblPlaylistFolders SET Folder_Name = {0} WHERE folder_id={1}", DbHelpers.QuotedArg(name), folderId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Same IS NULL rule as GetFoldersInFolder, applied to playlist names in a folder. The
        /// names are not filtered by user or by the System flag.
        /// </summary>
        public List<string> GetPlaylistNamesInFolder(int folderId)
        {
            var folderExpr = "=" + folderId;
            if (folderId <= 0)
                folderExpr = "IS NULL";

            var names = new List<string>();
            var sql = string.Format("SELECT Name FROM tblPlaylists WHERE folder_id {0}", folderExpr);
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    names.Add(DbHelpers.GetDbString(reader, 0));
                }
            }
            return names;
        }

        public void RenamePlaylist(int playlistId, string name)
        {
            var sql = string.Format("UPDATE tblPlaylists SET Name = {0} WHERE Playlist_Id={1}", DbHelpers.QuotedArg(name), playlistId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Removes the entry at the given position; any row sharing that order_id goes too. Later
        /// entries keep their order ids, so a gap is left in the numbering.
        /// </summary>
        public void RemoveFromPlaylist(int playlistId, int orderId)
        {
            var sql = string.Format("DELETE FROM tblEntries WHERE playlist_id={0} AND order_id={1}", playlistId, orderId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// When newConnection is true, the delete runs through a separate Connection built from
        /// ConnectionDataManager's connection data, wrapped in a plain RepositoryBase. Otherwise it
        /// runs through this repository's own connection.
        /// </summary>
        public void ClearPlaylist(int playlistId, bool newConnection)
        {
            var sql = string.Format("DELETE FROM tblEntries WHERE playlist_id={0}", playlistId);

            if (newConnection)
            {
                var connection = new Connection(Helium.App.Dal.Helpers.ConnectionDataManager.Instance.ConnectionData);
                var repo = new RepositoryBase(connection, HeliumGlobal.Instance);
                repo.ExecuteNonQuery(sql);
            }
            else
            {
                ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// Inserts the ids in list order with Order_Id counting from 0, whatever entries already
        /// exist. Callers therefore use it on a new or just-cleared playlist. For example, [12, 40,
        /// 12] becomes orders 0, 1 and 2, and the duplicate 12 is kept. newConnection selects the
        /// same separate-connection path as ClearPlaylist.
        /// </summary>
        public void AddTracksFromDetailIds(int playlistId, List<int> detailIds, bool newConnection)
        {
            if (newConnection)
            {
                var connection = new Connection(Helium.App.Dal.Helpers.ConnectionDataManager.Instance.ConnectionData);
                var repo = new RepositoryBase(connection, HeliumGlobal.Instance);

                var idCt = 0;
                foreach (var detailId in detailIds)
                {
                    var sql = string.Format("INSERT INTO tblEntries (Playlist_Id, Detail_Id, Order_Id) VALUES ({0}, {1}, {2})", playlistId, detailId, idCt);
                    repo.ExecuteNonQuery(sql);
                    idCt++;
                }
            }
            else
            {
                var idCt = 0;
                foreach (var detailId in detailIds)
                {
                    var sql = string.Format("INSERT INTO tblEntries (Playlist_Id, Detail_Id, Order_Id) VALUES ({0}, {1}, {2})", playlistId, detailId, idCt);
                    ExecuteNonQuery(sql);
                    idCt++;
                }
            }
        }

        /// <summary>
        /// Copies a playlist as "Copy of &lt;name&gt;" into folderId. The source is looked up among
        /// GetPlaylists' results, so it must be a non-system playlist of the active user; otherwise
        /// playlist is null when its Name is read. The copy holds only the tracks that
        /// GetTrackIdsForPlaylist returns, in their original order.
        /// </summary>
        public void PastePlaylist(int playlistId, int folderId)
        {
            var playlists = GetPlaylists();
            var playlist = playlists.FirstOrDefault(x => x.PlaylistId == playlistId);
            var name = "Copy of " + playlist.Name;

            var newId = CreatePlaylist(name, folderId);

            var trackIds = GetTrackIdsForPlaylist(playlist.PlaylistId);

            AddTracksFromDetailIds(newId, trackIds, false);
        }

        /// <summary>
        /// Moves a playlist by rewriting its folder id. A folderId of zero or less moves it to top
        /// level (NULL).
        /// </summary>
        public void CutPlaylist(int playlistId, int folderId)
        {
            var folderExpr = "NULL";
            if (folderId > 0)
                folderExpr = folderId.ToString();

            var sql = string.Format("UPDATE tblPlaylists SET Folder_id = {0} WHERE playlist_id={1}", folderExpr, playlistId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Unlike the other readers, failures here are caught and logged. The method then returns
        /// whatever rows were read before the error, possibly an empty list. Count is not filled
        /// for smart playlists.
        /// </summary>
        public List<HeliumPlaylist> GetSmartPlaylists()
        {
            var items = new List<HeliumPlaylist>();

            var sql = string.Format("SELECT SMP_Id, Name, Folder_Id FROM tblSmps WHERE User_Id={0}", HeliumGlobal.Instance.ActiveUserId);
            try
            {
                using (DbDataReader reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        var playlist = new HeliumPlaylist
                        {
                            PlaylistId = DbHelpers.GetDbInt(reader, 0),
                            Name = DbHelpers.GetDbString(reader, 1),
                            FolderId = DbHelpers.GetDbInt(reader, 2)
                        };
                        items.Add(playlist);
                    }
                }
            }
            catch (global::System.Exception ex)
            {
                Log.Error($"GetSmartPlaylists: sql:{sql}, ex:{ex.Message}, st:{ex.StackTrace}", null, false);
            }

            return items;
        }

        /// <summary>
        /// Stores the definition string as given, quoted through DbHelpers.QuotedArg. A folderId of
        /// zero or less stores NULL.
        /// </summary>
        public void CreateSmartPlaylist(string name, string data, int folderId)
        {
            var folderExpr = "NULL";
            if (folderId > 0)
                folderExpr = folderId.ToString();

            var sql = string.Format("INSERT INTO tblSmps (Name, Definition, Folder_Id, User_id) VALUES ({0}, {1}, {2}, {3})", DbHelpers.QuotedArg(name), DbHelpers.QuotedArg(data), folderExpr, HeliumGlobal.Instance.ActiveUserId);
            ExecuteNonQuery(sql);
        }

        public void UpdateSmartPlaylist(int id, string data)
        {
            var sql = string.Format("UPDATE tblSmps SET Definition = {0} WHERE smp_id={1}", DbHelpers.QuotedArg(data), id);
            ExecuteNonQuery(sql);
        }

        public List<HeliumPlaylistFolder> GetSmartPlaylistFolders()
        {
            var folders = new List<HeliumPlaylistFolder>();

            var sql = string.Format("SELECT Folder_Id, Folder_Name, Folder_parent_id FROM tblSmpFolders WHERE User_Id={0}", HeliumGlobal.Instance.ActiveUserId);
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    var folder = new HeliumPlaylistFolder
                    {
                        FolderId = DbHelpers.GetDbInt(reader, 0),
                        FolderName = DbHelpers.GetDbString(reader, 1),
                        ParentFolderId = DbHelpers.GetDbInt(reader, 2)
                    };
                    folders.Add(folder);
                }
            }

            return folders;
        }

        /// <summary>
        /// Returns the stored definition text for one smart playlist id.
        /// </summary>
        public string GetSmartPlaylistById(int id)
        {
            var sql = string.Format("SELECT Definition FROM tblSmps WHERE Smp_id={0}", id);
            return ExecuteScalarAsString(sql);
        }

        /// <summary>
        /// Same IS NULL rule as GetFoldersInFolder, applied to tblSmpFolders.
        /// </summary>
        public List<string> GetSmpFoldersInFolder(int folderId)
        {
            var folderExpr = "=" + folderId;
            if (folderId <= 0)
                folderExpr = "IS NULL";

            var folders = new List<string>();
            var sql = string.Format("SELECT folder_name FROM tblSmpFolders WHERE folder_parent_id {0}", folderExpr);
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    folders.Add(DbHelpers.GetDbString(reader, 0));
                }
            }
            return folders;
        }

        public void CreateSmpFolder(string name, int parentFolder)
        {
            var folderId = "NULL";
            if (parentFolder > 0)
                folderId = parentFolder.ToString();

            var sql =
                string.Format(
                    "INSERT INTO tblSmpFolders (Folder_name, folder_parent_id, User_id) VALUES ({0},{1},{2})",
                    DbHelpers.QuotedArg(name), folderId, HeliumGlobal.Instance.ActiveUserId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Same collect-then-delete order as DeleteFolder. RecursePlaylistFolder is run with isSmp
        /// true, so ids come from tblSmps and tblSmpFolders.
        /// </summary>
        public void DeleteSmpFolder(int folderId)
        {
            _folderIdList.Clear();
            _playlistIdList.Clear();
            RecursePlaylistFolder(folderId, true);

            foreach (var playlist_id in _playlistIdList)
            {
                var sql = string.Format("DELETE FROM tblSmps WHERE smp_id={0}", playlist_id);
                ExecuteNonQuery(sql);
            }

            foreach (var folder_id in _folderIdList)
            {
                var sql = string.Format("DELETE FROM tblSmpFolders WHERE folder_id={0}", folder_id);
                ExecuteNonQuery(sql);
            }
        }

        public void DeleteSmartPlaylist(int playlistId)
        {
            var sql = string.Format("DELETE FROM tblSmps WHERE smp_id={0}", playlistId);
            ExecuteNonQuery(sql);
        }

        public void RenameSmartPlaylistFolder(int folderId, string name)
        {
            var sql = string.Format("UPDATE tblSmpFolders SET Folder_Name = {0} WHERE folder_id={1}", DbHelpers.QuotedArg(name), folderId);
            ExecuteNonQuery(sql);
        }

        public List<string> GetSmartPlaylistNamesInFolder(int folderId)
        {
            var folderExpr = "=" + folderId;
            if (folderId <= 0)
                folderExpr = "IS NULL";

            var names = new List<string>();
            var sql = string.Format("SELECT Name FROM tblSmps WHERE folder_id {0}", folderExpr);
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    names.Add(DbHelpers.GetDbString(reader, 0));
                }
            }
            return names;
        }

        public void RenameSmartPlaylist(int playlistId, string name)
        {
            var sql = string.Format("UPDATE tblSmps SET Name = {0} WHERE smp_Id={1}", DbHelpers.QuotedArg(name), playlistId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Copies a smart playlist by reading its definition and name, then creating "Copy of
        /// &lt;name&gt;" in folderId through CreateSmartPlaylist.
        /// </summary>
        public void PasteSmartPlaylist(int playlistId, int folderId)
        {
            var sql = string.Format("SELECT Definition FROM tblSmps WHERE Smp_id={0}", playlistId);
            var definition = ExecuteScalarAsString(sql);

            sql = string.Format("SELECT Name FROM tblSmps WHERE smp_id={0}", playlistId);
            var name = ExecuteScalarAsString(sql);

            name = "Copy of " + name;
            CreateSmartPlaylist(name, definition, folderId);
        }

        public void CutSmartPlaylist(int playlistId, int folderId)
        {
            var folderExpr = "NULL";
            if (folderId > 0)
                folderExpr = folderId.ToString();

            var sql = string.Format("UPDATE tblSmps SET Folder_id = {0} WHERE smp_id={1}", folderExpr, playlistId);
            ExecuteNonQuery(sql);
        }

        public string GetSmartPlaylistNameById(int id)
        {
            var sql = string.Format("SELECT Name FROM tblSmps WHERE smp_id={0}", id);
            return ExecuteScalarAsString(sql);
        }

        /// <summary>
        /// Reads at most one row; any matching row is enough to return true.
        /// </summary>
        public bool SmartPlaylistExists(int id)
        {
            var found = false;
            var sql = string.Format("SELECT Name FROM tblSmps WHERE smp_id={0}", id);
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Not restricted to the active user or to non-system playlists, unlike GetPlaylists.
        /// </summary>
        public int GetPlaylistIdByAttributes(string name, int folderId)
        {              
            var folderExpr = "=" + folderId;
            if (folderId <= 0)
                folderExpr = "IS NULL";
            var sql = string.Format("SELECT playlist_id FROM tblPlaylists WHERE Name={0} AND folder_id {1}", DbHelpers.QuotedArg(name), folderExpr);
            // Returns -1 when nothing matches. A folderId of zero or less matches a top-level
            // playlist with a NULL folder.
            return ExecuteScalarAsInt(sql, -1);
        }

        /// <summary>
        /// Rewrites the playlist's entries in random order. It reads all detail ids, deletes every
        /// entry, then repeatedly picks a random remaining id, removes it from the list and inserts
        /// it with the next order id. The Random instance is seeded from Environment.TickCount.
        /// </summary>
        public void ShufflePlaylist(int playlistId)
        {
            var sql = string.Format("SELECT detail_id FROM tblEntries WHERE playlist_id={0}", playlistId);
            var ids = new List<int>();

            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    ids.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }

            sql = string.Format("DELETE FROM tblEntries WHERE playlist_id={0}", playlistId);
            ExecuteNonQuery(sql);

            // use loop here instead of AddTracksFromDetailIds because we want to shuffle.
            var orderId = 0;
            // An empty playlist never enters the loop, so nothing is inserted after the delete.
            var looping = ids.Count > 0;
            var random = new System.Random(System.Environment.TickCount);

            while (looping == true)
            {
                var index = random.Next(ids.Count);

                var detailId = ids[index];

                // Inside the loop the list always still holds the picked item, so this branch
                // removes it and the insert below runs. Each id is inserted exactly once. For
                // example, [5, 8, 9] takes three passes and gets orders 0, 1 and 2 in random
                // order.
                if (ids.Count > 0)
                    ids.RemoveAt(index);
                else
                    looping = false;

                if (looping)
                {
                    sql = string.Format("INSERT INTO tblEntries (Playlist_id, detail_id, order_id) VALUES ({0}, {1}, {2})", playlistId, detailId, orderId);
                    ExecuteNonQuery(sql);
                }

                looping = ids.Count > 0;
                orderId++;
            }
        }
        
        /// <summary>
        /// Returns each playlist that contains the detail id, once per playlist, sorted by name.
        /// When includeNowPlaying is false, the extra System = 0 condition drops system playlists.
        /// Neither query is filtered by user.
        /// </summary>
        public List<PlaylistContainer> PlaylistsForItem(int detailId, bool includeNowPlaying)
        {
            /* get array of playlists */
            var sql =
                "select distinct tblPlaylists.Playlist_id, tblPlaylists.Name from tblPlaylists inner join tblEntries on tblEntries.Playlist_id = tblPlaylists.Playlist_id inner join tblDetail on tblDetail.detail_id = tblentries.detail_id " +
                $"where tblDetail.detail_id = {detailId} " +
                "order by tblplaylists.name";

            if (!includeNowPlaying)
                sql =
                    "select distinct tblPlaylists.Playlist_id, tblPlaylists.Name from tblPlaylists inner join tblEntries on tblEntries.Playlist_id = tblPlaylists.Playlist_id inner join tblDetail on tblDetail.detail_id = tblentries.detail_id " +
                    $"where tblDetail.detail_id = {detailId} " +
                    "and tblPlaylists.System = 0 order by tblplaylists.name";

            var playlists = new List<PlaylistContainer>();

            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    playlists.Add(new PlaylistContainer { Id = DbHelpers.GetDbInt(reader, 0), Name = DbHelpers.GetDbString(reader, 1) });
                }
            }

            return playlists;
        }

        /// <summary>
        /// Removes every occurrence of one detail id from a playlist. It loads the entries in
        /// order, drops the matching rows in memory, deletes all entries and reinserts the rest
        /// through AddTracksFromDetailIds, which renumbers them from 0. For example, orders 0:A,
        /// 1:B, 2:A with A removed leave B at order 0.
        /// </summary>
        public void RemoveFileFromPlaylist(int playlistId, int detailid)
        {
            var rows = new List<PlaylistHelper>();
            var sql = string.Format("SELECT detail_id, order_id FROM tblEntries WHERE playlist_id={0} ORDER BY order_id", playlistId);
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    rows.Add(
                        new PlaylistHelper
                        {
                            DetailId = DbHelpers.GetDbInt(reader, 0),
                            OrderId = DbHelpers.GetDbInt(reader, 1)
                        });
                }
            }

            rows.RemoveAll(x => x.DetailId == detailid);

            for (var ct = 0; ct < rows.Count; ct++)
                rows[ct].OrderId = ct;

            sql = string.Format("DELETE FROM tblEntries WHERE playlist_id={0}", playlistId);
            ExecuteNonQuery(sql);

            var trackIds = new List<int>();
            foreach (var ph in rows)
            {
                trackIds.Add(ph.DetailId);
            }
            AddTracksFromDetailIds(playlistId, trackIds, false);
        }

        /// <summary>
        /// Keeps one entry per detail id. The ids are read in playlist order into a HashSet, then
        /// all entries are deleted and reinserted with order ids from 0 in the order the set
        /// enumerates them.
        /// </summary>
        public void RemoveDuplicates(int playlistId)
        {
            var sql = string.Format("SELECT Detail_ID FROM tblEntries WHERE Playlist_ID={0} ORDER BY Order_ID", playlistId);
            var detailIds = new HashSet<int>();
            using (var conn = GetConnection)
            {
                using (DbDataReader reader = base.ExecuteReader(sql, conn))
                {
                    while (reader.Read())
                    {
                        var detailId = DbHelpers.GetDbInt(reader, 0);

                        if (!detailIds.Contains(detailId))
                            detailIds.Add(detailId);
                    }
                }
            }


            sql = string.Format("DELETE FROM tblEntries WHERE Playlist_ID={0}", playlistId);
            ExecuteNonQuery(sql);

            var orderId = 0;
            foreach (var detailId in detailIds)
            {
                sql = string.Format("INSERT INTO tblEntries (Playlist_ID, Detail_ID, Order_ID) VALUES ({0}, {1}, {2})", playlistId, detailId, orderId);                
                ExecuteNonQuery(sql);
                orderId++;
            }
        }

        /// <summary>
        /// Counts the entries with a non-null detail_id; -1 is the fallback value passed to
        /// ExecuteScalarAsInt.
        /// </summary>
        public int ItemsInPlaylist(int playlistId)
        {
            var sql = string.Format("SELECT count(detail_id) FROM tblEntries WHERE playlist_id={0}", playlistId);
            return ExecuteScalarAsInt(sql, -1);
        }

        public string GetPlaylistFolderNameById(int folderId)
        {
            var sql = string.Format("SELECT Folder_Name FROM tblPlaylistFolders WHERE folder_id={0}", folderId);
            return ExecuteScalarAsString(sql);
        }

        public string GetSmpFolderNameById(int folderId)
        {
            var sql = string.Format("SELECT Folder_Name FROM tblSmpFolders WHERE folder_id={0}", folderId);
            return ExecuteScalarAsString(sql);
        }
        #region Nested
        /// <summary>
        /// Holds one (detail id, order id) row read by RemoveFileFromPlaylist.
        /// </summary>
        internal class PlaylistHelper
        {
            public int DetailId { get; set; }
            public int OrderId { get; set; }
        }
        #endregion
    }
}
