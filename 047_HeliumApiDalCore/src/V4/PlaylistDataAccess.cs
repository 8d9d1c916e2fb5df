/*
 * Reads and writes playlists, playlist folders and the current user's play queue through an
 * injected data access helper, taking each SQL statement from PlaylistDataAccessSql and binding
 * the user id for queries scoped to that user. Read methods stream rows lazily: GetPlaylists and
 * GetFoldersByParent open a connection and reader only when enumerated and close both when
 * enumeration ends. Track insertion first runs the UpdateOrderId statement for the batch, then
 * inserts one entry per track with consecutive order ids, either after the playlist's last order
 * id or from a given start. The play queue is an ordinary playlist whose id is looked up once per
 * instance and cached, so queue operations reuse the playlist methods.
 */
using System;
using System.Collections;
using Helium.Dal.Core.Abstractions.Interfaces;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Streamer.Models.Api;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.V4.Interfaces.Data;
using IPlaylistDataAccess = Helium.Api.Models.V4.Interfaces.Data.IPlaylistDataAccess;

namespace Helium.Api.Dal.Core.V4
{
    /// <summary>
    /// Implements both the V4 playlist interface and the older one, so the same members serve both
    /// contracts.
    /// </summary>
    public class PlaylistDataAccess : IPlaylistDataAccess, Models.Interfaces.Data.IPlaylistDataAccess
    {
        private IDataAccessBase dataAccessBase;
        private IHeliumUser heliumUser;
        /// <summary>
        /// Holds the cached play queue playlist id, with -1 meaning not yet looked up.
        /// </summary>
        private int _playQueueId;

        public PlaylistDataAccess(IDataAccessBase dataAccessBase, IHeliumUser heliumUser)
        {
            this.dataAccessBase = dataAccessBase;
            this.heliumUser = heliumUser;

            // Starting at -1 makes the first read of PlayQueueId run the lookup query.
            this._playQueueId = -1;
        }

        /// <summary>
        /// Looks up the user's play queue id on first access and caches it for the life of this
        /// instance. If the lookup itself returns -1, nothing is cached and every later access
        /// queries again.
        /// </summary>
        public int PlayQueueId
        {
            get
            {
                if (_playQueueId == -1)
                {
                    string query = sql.PlaylistDataAccessSql.PlayQueueId();
                    var dbParams = new List<DatabaseParameter>
                    {
                        new DatabaseParameter("@userid", this.heliumUser.Id)
                    };

                    _playQueueId = dataAccessBase.ExecuteScalarAsInt(query, dbParams);
                }

                return _playQueueId;
            }
        }

        /// <summary>
        /// Builds the single-playlist query from both the playlist id and the user id, and returns
        /// the first mapped row, or null when nothing matches.
        /// </summary>
        public Playlist? Get(int playlistId)
        {
            string query = sql.PlaylistDataAccessSql.GetPlaylist();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@playlistid", playlistId),
                new DatabaseParameter("@userid", this.heliumUser.Id)
            };

            return GetPlaylists(query, dbParams).FirstOrDefault();
        }

        /// <summary>
        /// The play queue is fetched like any other playlist, using the cached PlayQueueId.
        /// </summary>
        public Playlist? GetPlayQueue()
        {
            return Get(PlayQueueId);
        }

        /// <summary>
        /// Iterator: nothing runs until the caller enumerates, each new enumeration runs the query
        /// again on a fresh connection, and the finally and using blocks close the reader and
        /// connection when enumeration ends or is abandoned.
        /// </summary>
        private IEnumerable<Playlist> GetPlaylists(string query, List<DatabaseParameter> dbParams)
        {
            using (var connection = dataAccessBase.GetConnection())
            {
                DbDataReader? dataReader = dataAccessBase.ExecuteReader(query, dbParams, connection);

                if (dataReader != null)
                {
                    try
                    {
                        while (dataReader.Read())
                        {
                            var playlist = new Playlist();
                            // Ordinals are resolved by column name on every row, so the statements
                            // feeding this method must return Playlist_ID, Name, TotalItems and
                            // Shared.
                            int idOrdinal = dataReader.GetOrdinal("Playlist_ID");
                            int nameOrdinal = dataReader.GetOrdinal("Name");
                            int totalItemsOrdinal = dataReader.GetOrdinal("TotalItems");
                            int sharedOrdinal = dataReader.GetOrdinal("Shared");

                            playlist.Id = dataReader.GetInt32(idOrdinal);

                            // NumberOfTracks is read only when the TotalItems ordinal is not
                            // negative; otherwise the property keeps its default.
                            if (totalItemsOrdinal > -1)
                            {
                                playlist.NumberOfTracks = dataReader.GetInt32(totalItemsOrdinal);
                            }

                            // Only a Shared value of exactly 1 marks the playlist as shared; 0,
                            // any other number, or whatever GetDbInteger returns for a missing
                            // value counts as not shared.
                            playlist.Shared = dataAccessBase.GetDbInteger(dataReader, sharedOrdinal, 0, -1) == 1;

                            // Both a database NULL and an empty string are replaced by a fixed
                            // placeholder name, so callers never see a blank name. The IsDBNull
                            // test must come first, because GetString on a NULL column throws.
                            if (dataReader.IsDBNull(nameOrdinal) || dataReader.GetString(nameOrdinal) == string.Empty)
                            {
                                playlist.Name = "[Unnamed Playlist]";
                            }
                            else
                            {
                                playlist.Name = dataReader.GetString(nameOrdinal);
                            }

                            yield return playlist;
                        }
                    }
                    finally
                    {
                        dataReader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns a single folder by id, or null when the reader is null or no row comes back.
        /// Only the folder id is bound, not the user id.
        /// </summary>
        public PlaylistFolder? GetFolder(int folderId)
        {
            string query = sql.PlaylistDataAccessSql.GetFolder();
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@folderid", folderId)
            };

            using (var connection = dataAccessBase.GetConnection())
            {
                DbDataReader? dataReader = dataAccessBase.ExecuteReader(query, dbParams, connection);

                if (dataReader != null)
                {
                    try
                    {
                        if (dataReader.Read())
                        {
                            // Columns are read by position, so the GetFolder statement must return
                            // id, name and parent id in that order. A NULL parent becomes a null
                            // ParentId, which the other methods treat as the root level.
                            return new PlaylistFolder
                            {
                                Id = dataAccessBase.GetDbInteger(dataReader, 0, 0, -1),
                                Name = dataAccessBase.GetDbString(dataReader, 1, ""),
                                ParentId = dataAccessBase.GetDbIntegerOrNull(dataReader, 2)
                            };
                        }
                    }
                    finally
                    {
                        dataReader.Close();
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// A null folderId selects the root-level variant of the query and binds DBNull, so root
        /// playlists are listed without any folder comparison. The result is lazy and the query
        /// runs only when it is enumerated.
        /// </summary>
        public IEnumerable<Playlist> GetByFolder(int? folderId = null)
        {
            string query = sql.PlaylistDataAccessSql.GetPlaylistsByFolder(folderId == null);

            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@folderid", folderId == null ? DBNull.Value : (object) folderId.Value),
                new DatabaseParameter("@userid", this.heliumUser.Id)
            };

            return GetPlaylists(query, dbParams);
        }

        /// <summary>
        /// Uses the same lazy row mapping as the other list methods, with only the user id bound.
        /// </summary>
        public IEnumerable<Playlist> GetPlaylistsSharedWithMe()
        {
            string query = sql.PlaylistDataAccessSql.GetPlaylistsSharedWithMe();

            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@userid", this.heliumUser.Id)
            };

            return GetPlaylists(query, dbParams);
        }

        /// <summary>
        /// Lazily yields the child folders of parentId, or the root folders when it is null. Its
        /// column positions must match those expected by GetFolder, and the reader and connection
        /// are closed when enumeration ends.
        /// </summary>
        public IEnumerable<PlaylistFolder> GetFoldersByParent(int? parentId = null)
        {
            string query = sql.PlaylistDataAccessSql.GetFoldersByParent(parentId == null);

            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@folderid", parentId == null ? DBNull.Value : (object) parentId.Value),
                new DatabaseParameter("@userid", this.heliumUser.Id)
            };

            using (var connection = dataAccessBase.GetConnection())
            {
                DbDataReader? dataReader = dataAccessBase.ExecuteReader(query, dbParams, connection);

                if (dataReader != null)
                {
                    try
                    {
                        while (dataReader.Read())
                        {
                            yield return new PlaylistFolder
                            {
                                Id = dataAccessBase.GetDbInteger(dataReader, 0, 0, -1),
                                Name = dataAccessBase.GetDbString(dataReader, 1, ""),
                                ParentId = dataAccessBase.GetDbIntegerOrNull(dataReader, 2)
                            };
                        }
                    }
                    finally
                    {
                        dataReader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces a playlist's contents by clearing it and then appending trackIds. New order ids
        /// start at one past whatever GetLastOrderBy returns after the clear.
        /// </summary>
        public void UpdatePlaylist(int playlistId, ICollection<int> trackIds)
        {
            Clear(playlistId);
            AddTracksByIds(trackIds, playlistId);
        }

        /// <summary>
        /// Runs only the Clear statement for the playlist id; the playlist row is left in place.
        /// </summary>
        public void Clear(int playlistId)
        {
            string query = sql.PlaylistDataAccessSql.Clear();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@playlistid", playlistId)
            };

            dataAccessBase.ExecuteNonQuery(query, dbParams);
        }

        /// <summary>
        /// Appends the tracks after the existing ones, for example a last order id of 9 makes the
        /// new tracks 10, 11 and so on.
        /// </summary>
        public void AddTracksByIds(ICollection<int> trackIds, int playlistId)
        {
            var lastOrderId =  GetLastOrderIdByPlaylistId(playlistId);
            AddTracksByIds(trackIds, playlistId, lastOrderId + 1);
        }


        /// <summary>
        /// Runs UpdateOrderId with the first order id and the batch size before any insert, then
        /// adds one entry per track. With orderId 5 and three tracks, the entries get order ids 5,
        /// 6 and 7. Each insert is a separate call, so a failure partway leaves the earlier rows in
        /// place.
        /// </summary>
        public void AddTracksByIds(ICollection<int> trackIds, int playlistId, int orderId)
        {
            int totalTracks = trackIds.Count;
            string query = sql.PlaylistDataAccessSql.UpdateOrderId();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@playlistid", playlistId),
                new DatabaseParameter("@orderid", orderId),
                new DatabaseParameter("@totaltracks", totalTracks)
            };

            dataAccessBase.ExecuteNonQuery(query, dbParams);
            query = sql.PlaylistDataAccessSql.AddTrackToEntries();
            
            // The parameter list is rebuilt once and reused for every insert. The loop writes by
            // index, so positions 1 to 3 must stay detail id, manual flag and order id.
            dbParams.Clear();
            dbParams.Add(new DatabaseParameter("@playlistid", playlistId));
            dbParams.Add(new DatabaseParameter("@detailid", 0));
            dbParams.Add(new DatabaseParameter("@manual", 0));
            dbParams.Add(new DatabaseParameter("@orderid", 0));

            foreach (var trackId in trackIds)
            {
                dbParams[1].Value = trackId;
                // Tracks added here are always stored as not manually enqueued.
                dbParams[2].Value = 0;
                dbParams[3].Value = orderId;
                
                dataAccessBase.ExecuteNonQuery(query, dbParams);
                orderId++;
                
            }
        }

        /// <summary>
        /// Returns the row id reported by ExecuteQueryWithRowIdResult for the new playlist. Shared
        /// is stored as 1 or 0, and folderId is passed through as given, null included.
        /// </summary>
        public int AddPlaylist(string name, int? folderId, string comment, bool shared)
        {
            string query = sql.PlaylistDataAccessSql.AddPlaylist();

            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@name", name),
                new DatabaseParameter("@comment", comment),
                new DatabaseParameter("@user_id", this.heliumUser.Id),
                new DatabaseParameter("@shared", shared ? 1 : 0),
                new DatabaseParameter("@folder_id", folderId),
            };

            return this.dataAccessBase.ExecuteQueryWithRowIdResult(query, dbParams);
        }

        /// <summary>
        /// Creates a folder under folderId for the current user and returns its new row id.
        /// </summary>
        public int AddFolder(string name, int? folderId)
        {
            string query = sql.PlaylistDataAccessSql.AddPlaylistFolder();

            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@foldername", name),
                new DatabaseParameter("@parent_id", folderId),
                new DatabaseParameter("@user_id", this.heliumUser.Id)
            };

            return this.dataAccessBase.ExecuteQueryWithRowIdResult(query, dbParams);
        }

        /// <summary>
        /// Deletes the playlist's entries first and then the playlist row, binding the same
        /// parameter list to both statements.
        /// </summary>
        public void Delete(int playlistId)
        {
            string query = sql.PlaylistDataAccessSql.DeleteFromEntries();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@playlistid", playlistId)
            };

            dataAccessBase.ExecuteNonQuery(query, dbParams);
            query = sql.PlaylistDataAccessSql.DeletePlaylist();
            dataAccessBase.ExecuteNonQuery(query, dbParams);
        }

        /// <summary>
        /// Rewrites only the name and the shared flag, with shared stored as 1 or 0.
        /// </summary>
        public void Update(int id, string name, bool shared)
        {
            int isShared = shared ? 1 : 0;
            string query = sql.PlaylistDataAccessSql.Update();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@name", name),
                new DatabaseParameter("@shared", isShared),
                new DatabaseParameter("@playlist_id", id)
            };

            dataAccessBase.ExecuteNonQuery(query, dbParams);
        }

        public void DeleteFolder(int folderId)
        {
            // Get playlists and sub-folders recursively
            var playlists = GetByFolder(folderId).ToList();
            // Both lists are materialized with ToList, so their readers and connections are closed
            // before any delete statement runs.
            var folders = GetFoldersByParent(folderId).ToList();
            
            foreach (var playlist in playlists)
            {
                Delete(playlist.Id);
            }
            
            // Recursion removes the whole subtree depth-first, so every descendant folder and its
            // playlists are gone before this folder's own row is deleted. Playlists are found
            // through the user-scoped GetByFolder query.
            foreach (var folder in folders)
            {
                DeleteFolder(folder.Id);
            }
            
            string query = sql.PlaylistDataAccessSql.DeleteFolder();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@folderid", folderId)
            };

            dataAccessBase.ExecuteNonQuery(query, dbParams);
        }

        /// <summary>
        /// Changes only the folder name; the folder keeps its parent.
        /// </summary>
        public void RenameFolder(int id, string name)
        {
            string query = sql.PlaylistDataAccessSql.RenameFolder();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@foldername", name),
                new DatabaseParameter("@folder_id", id)
            };

            dataAccessBase.ExecuteNonQuery(query, dbParams);
        }

        /// <summary>
        /// Appends after the playlist's last entry, the same as the two-argument AddTracksByIds.
        /// </summary>
        public void AddTracks(List<int> trackIds, int playlistId)
        {
            AddTracksByIds(trackIds, playlistId);
        }

        /// <summary>
        /// A null folderId is bound as DBNull, so the query receives NULL and the playlist moves to
        /// the root level.
        /// </summary>
        public void Move(int playlistId, int? folderId)
        {
            string query = sql.PlaylistDataAccessSql.Move();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@playlistid", playlistId),
                new DatabaseParameter("@folderid", folderId == null ? DBNull.Value : (object) folderId)
            };

            dataAccessBase.ExecuteNonQuery(query, dbParams);
        }

        /// <summary>
        /// A null destination is bound as DBNull, so the source folder moves to the root level.
        /// </summary>
        public void MoveFolder(int sourceFolderId, int? destinationFolderId)
        {
            string query = sql.PlaylistDataAccessSql.MoveFolder();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@sourceid", sourceFolderId),
                new DatabaseParameter("@destid", destinationFolderId == null ? DBNull.Value : (object) destinationFolderId)
            };

            dataAccessBase.ExecuteNonQuery(query, dbParams);
        }

        /// <summary>
        /// Removes every entry from the play queue but keeps the queue playlist itself.
        /// </summary>
        public void ClearPlayQueue()
        {
            Clear(PlayQueueId);
        }

        /// <summary>
        /// Replaces the queue contents. PlayQueueId is cached after the first read, so the clear
        /// and the add both target the same playlist.
        /// </summary>
        public void UpdatePlayQueue(List<PlayQueueEntry> playQueueEntries)
        {
            Clear(PlayQueueId);
            AddTracksToPlayQueue(playQueueEntries, PlayQueueId);
        }

        /// <summary>
        /// Appends queue entries after the playlist's last order id.
        /// </summary>
        public void AddTracksToPlayQueue(ICollection<PlayQueueEntry> playQueueEntries, int playlistId)
        {
            var lastOrderId =  GetLastOrderIdByPlaylistId(playlistId);
            AddTracksToPlayQueue(playQueueEntries, playlistId, lastOrderId + 1);
        }

        /// <summary>
        /// Follows the same steps as AddTracksByIds with a start order id, except that each entry's
        /// ManuallyEnqueued flag is stored as 1 or 0 instead of always 0.
        /// </summary>
        public void AddTracksToPlayQueue(ICollection<PlayQueueEntry> playQueueEntries, int playlistId, int orderId)
        {
            int totalTracks = playQueueEntries.Count;
            string query = sql.PlaylistDataAccessSql.UpdateOrderId();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@playlistid", playlistId),
                new DatabaseParameter("@orderid", orderId),
                new DatabaseParameter("@totaltracks", totalTracks)
            };

            dataAccessBase.ExecuteNonQuery(query, dbParams);
            query = sql.PlaylistDataAccessSql.AddTrackToEntries();
            
            dbParams.Clear();
            dbParams.Add(new DatabaseParameter("@playlistid", playlistId));
            dbParams.Add(new DatabaseParameter("@detailid", 0));
            dbParams.Add(new DatabaseParameter("@manual", 0));
            dbParams.Add(new DatabaseParameter("@orderid", 0));

            foreach (var playQueueEntry in playQueueEntries)
            {
                // The entry Id goes into @detailid, so it must identify the item to enqueue.
                dbParams[1].Value = playQueueEntry.Id;
                dbParams[2].Value = playQueueEntry.ManuallyEnqueued ? 1 : 0;
                dbParams[3].Value = orderId;
                
                dataAccessBase.ExecuteNonQuery(query, dbParams);
                orderId++;
                
            }
        }

        /// <summary>
        /// Lists every playlist the GetAllPlaylists statement returns for the current user, lazily,
        /// through GetPlaylists.
        /// </summary>
        public IEnumerable<Playlist> GetAll()
        {
            string query = sql.PlaylistDataAccessSql.GetAllPlaylists();
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@userid", this.heliumUser.Id)
            };

            return GetPlaylists(query, dbParams);
        }

        /// <summary>
        /// Returns the scalar from the GetLastOrderBy statement. The append methods add 1 to it to
        /// get the first new order id.
        /// </summary>
        private int GetLastOrderIdByPlaylistId(int playlistId)
        {
            string query = sql.PlaylistDataAccessSql.GetLastOrderBy();
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@playlistid", playlistId)
            };

            return dataAccessBase.ExecuteScalarAsInt(query, dbParams);
        }
    }
}
