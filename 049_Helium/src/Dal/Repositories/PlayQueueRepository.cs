/*
 * Keeps the active user's play queue as a system playlist in tblPlaylists, with its tracks as
 * ordered rows in tblEntries. HeliumGlobal supplies the active user id and the queue's playlist
 * id, so that id must be set, via GetPlayQueueId and CreatePlayQueue, before GetPlayQueue or
 * SavePlayQueue act on it. Saving replaces the whole queue: all entries are deleted, then one row
 * per track is inserted with a rising Order_ID.
 */
using Helium.App.Models;
using Helium.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using Helium.App.Models.Types;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Interfaces;
using Helium.Models;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Data.SqlServerCe;

namespace Helium.Dal.Repositories
{
    public class PlayQueueRepository : RepositoryBase, IPlayQueueDal
    {
        public PlayQueueRepository(IConnection connection, ILog log, IExtendedLogging extendedLogging)
          : base(connection, log, extendedLogging)
        {
            log.SetClassName(nameof(PlayQueueRepository));
        }

        /// <summary>
        /// Returns the queue's detail ids in Order_ID order, each flagged Manual when the stored
        /// value is 1. The inner join keeps only entries whose detail row still exists in
        /// tblDetail.
        /// </summary>
        public List<PlayQueueItem> GetPlayQueue()
        {
            List<PlayQueueItem> playQueueItemList = new List<PlayQueueItem>();
            string sql = string.Format("SELECT {0}.{1}, {2}.{3} FROM {0} INNER JOIN {2} ON {0}.{1} = {2}.{1} WHERE ({2}.{4} = {5}) ORDER BY {2}.Order_ID", "tblDetail", "Detail_ID", "tblEntries", "Manual", "Playlist_ID", HeliumGlobal.Instance.PlayQueueId);
            using (DbDataReader reader = this.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    PlayQueueItem playQueueItem = new PlayQueueItem();
                    int detailId = DbHelpers.GetDbInt(reader, 0);
                    bool manual = DbHelpers.GetDbInt(reader, 1) == 1;
                    playQueueItem.Id = detailId;
                    playQueueItem.Manual = manual;
                    playQueueItemList.Add(playQueueItem);
                }
            }
            return playQueueItemList;
        }

        /// <summary>
        /// Returns -1 when the active user has no system playlist. NULL ids are skipped, and if
        /// several rows match, the last one read wins.
        /// </summary>
        public int GetPlayQueueId()
        {
            int playQueueId = -1;
            string sql = string.Format("SELECT {0} FROM {1} WHERE {2}=1 AND {3}={4}", "Playlist_ID", "tblPlaylists", "System", "User_ID", HeliumGlobal.Instance.ActiveUserId);
            using (DbDataReader reader = this.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    if (!reader.IsDBNull(0))
                        playQueueId = DbHelpers.GetDbInt(reader, 0);
                }
            }
            return playQueueId;
        }

        /// <summary>
        /// Creates the user's system playlist named "Now playing". Its id is not returned, so
        /// callers read it afterwards with GetPlayQueueId.
        /// </summary>
        public void CreatePlayQueue()
        {
            string sql = string.Format("INSERT INTO {0} ({1}, {2}, {3}, {4}) VALUES ({5}, {6}, 1, {7})", "tblPlaylists", "Name", "Comment", "System", "User_Id", DbHelpers.QuotedArg("Now playing"), DbHelpers.QuotedArg("Default PlayQueue"), HeliumGlobal.Instance.ActiveUserId);
            this.ExecuteNonQuery(sql);
        }

        public void SavePlayQueue(List<Helium.App.Models.Types.HeliumTrack> tracks)
        {
            // The whole queue is deleted first, so a failure partway through the inserts leaves
            // only the tracks written so far.
            string sql = string.Format("DELETE FROM {0} WHERE {1}={2}", "tblEntries", "Playlist_ID", HeliumGlobal.Instance.PlayQueueId);
            this.ExecuteNonQuery(sql);
            int orderId = 0;
            foreach (Helium.App.Models.Types.HeliumTrack track in tracks)
            {
                int manual = 0;
                if (track.ManuallyEnqueued)
                    manual = 1;
                sql = string.Format("INSERT INTO {0} ({1}, {2}, {3}, {4}) VALUES ({5}, {6}, {7}, {8})", "tblEntries", "Playlist_ID", "Detail_ID", "Order_ID", "Manual", HeliumGlobal.Instance.PlayQueueId, track.DetailId, orderId, manual);
                // A SqlCeException on one insert is swallowed, so that track is skipped while
                // orderId still advances, leaving a gap in the order. Exceptions from other
                // engines propagate.
                try
                {
                    this.ExecuteNonQuery(sql);
                }
                catch (SqlCeException)
                {
                }
                // The checked increment throws OverflowException instead of wrapping past
                // int.MaxValue.
                checked { ++orderId; }
            }
        }
    }
}
