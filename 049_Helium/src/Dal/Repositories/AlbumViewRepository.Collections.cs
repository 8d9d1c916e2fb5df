/*
 * Manages album collections: names live in tblAlbumCollections, album membership in
 * tblAlbumCollections_x_Albums, and a saved display order is stored as JSON in tblTemplates.
 * GetAlbumCollections returns the names in that saved order, followed by any collections the order
 * does not mention. The other methods are single statements that read or change membership or
 * collection rows.
 */
using System.Collections.Generic;
using System.Data.Common;
using Helium.Dal.Helpers;
using Helium.Models;
using Helium.App.Models.Types;
using Newtonsoft.Json;
using System.Linq;

namespace Helium.Dal.Repositories
{

    public partial class AlbumViewRepository
    {
        /// <summary>
        /// The returned order is set by insertion into a new dictionary: collections from the saved
        /// order first, then the rest in the order they were read.
        /// </summary>
        public Dictionary<int, string> GetAlbumCollections()
        {
            var collectionDict = new Dictionary<int, string>();
            var sql = "SELECT AlbumCollection_ID, CollectionName FROM tblAlbumCollections";
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    collectionDict[DbHelpers.GetDbInt(reader, 0)] = DbHelpers.GetDbString(reader, 1);
                }
            }


            sql= "SELECT TemplateData FROM tblTemplates WHERE TemplateType='albumcollectionorder'";
            // With no saved order, the dictionary is returned just as it was read from
            // tblAlbumCollections.
            var orderValue = ExecuteScalarAsString(sql);

            if (!string.IsNullOrEmpty(orderValue))
            {
                var orderValues = JsonConvert.DeserializeObject<List<AlbumCollectionOrderItem>>(orderValue);
                // Entries are sorted by their Order value. Ids that are no longer in
                // tblAlbumCollections are skipped below, and a repeated id only overwrites the
                // same entry.
                orderValues = orderValues.OrderBy(x => x.Order).ToList();

                var newCollDict = new Dictionary<int, string>();

                // Reorder collections based on sorting
                foreach (var coll in orderValues)
                {
                    var id = coll.Id;
                    if (collectionDict.ContainsKey(id))
                    {
                        newCollDict[id] = collectionDict[id];
                    }
                }

                // Add any left that were not sorted previously
                foreach (int dicId in collectionDict.Keys)
                {
                    if (!newCollDict.ContainsKey(dicId))
                    {
                        newCollDict[dicId] = collectionDict[dicId];
                    }
                }

                collectionDict = newCollDict;
            }

            return collectionDict;
        }

        public List<int> AlbumsFromCollection(int collectionId)
        {
            List<int> retval = new List<int>();
            var sql = $"SELECT Album_id FROM tblAlbumCollections_x_Albums WHERE AlbumCollection_ID = {collectionId}";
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
        /// Builds a map from collection id to its album ids, with one query each time the property
        /// is read. Collections with no albums do not appear in the map.
        /// </summary>
        public Dictionary<int, List<int>> AlbumCollectionMap
        {
            get
            {
                var retval = new Dictionary<int, List<int>>();

                var sql =
                    "SELECT Album_id, AlbumCollection_id FROM tblAlbumCollections_x_Albums ORDER BY AlbumCollection_id";
                using (DbDataReader reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        int albumId = DbHelpers.GetDbInt(reader, 0);
                        int collectionId = DbHelpers.GetDbInt(reader, 1);
                        if (!retval.ContainsKey(collectionId))
                        {
                            retval[collectionId] = new List<int>() { albumId };
                        }
                        else
                        {
                            retval[collectionId].Add(albumId);
                        }
                    }
                }
                return retval;
            }
        }

        public void RemoveAlbumFromCollection(int collectionid, int albumId)
        {
            var sql = $"DELETE FROM tblAlbumCollections_x_Albums WHERE Album_id={albumId} AND AlbumCollection_id={collectionid}";
            ExecuteNonQuery(sql);
        }

        public void AddAlbumToCollection(int collectionid, int albumId)
        {
            // No check for an existing row is made here, so any rejection of a duplicate pair is
            // left to the database.
            var sql = $"INSERT INTO tblAlbumCollections_x_Albums(Album_id, AlbumCollection_id) VALUES ({albumId}, {collectionid})";
            ExecuteNonQuery(sql);
        }

        public int CreateNewAlbumCollection(string name)
        {
            var sql =
                $"INSERT INTO tblAlbumCollections (CollectionName) VALUES ({DbHelpers.QuotedArg(name)})";
            ExecuteNonQuery(sql);
            // Reads the id back as the largest AlbumCollection_ID with that name. When names
            // repeat, this is the highest matching id. -1 is the fallback handed to
            // ExecuteScalarAsInt.
            sql = $"SELECT MAX(AlbumCollection_ID) FROM tblAlbumCollections WHERE CollectionName={DbHelpers.QuotedArg(name)}";
            return ExecuteScalarAsInt(sql, -1);
        }

        public void DeleteAlbumCollection(int id)
        {
            var sql = $"DELETE FROM tblAlbumCollections WHERE AlbumCollection_ID={id}";
            ExecuteNonQuery(sql);
        }

        public void RenameAlbumCollection(int id, string newName)
        {
            var sql =
                $"UPDATE tblAlbumCollections SET CollectionName={DbHelpers.QuotedArg(newName)} WHERE AlbumCollection_ID={id}";
            ExecuteNonQuery(sql);
        }
    }
}
