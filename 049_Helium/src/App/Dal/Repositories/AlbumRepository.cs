/*
 * Loads album rows from the database and turns each row into a HeliumAlbum. Each public method
 * asks AlbumSqlRepository for query text matching the connection's database type, opens a
 * connection from the base class, runs a reader and maps every row through a row-mapping helper
 * before returning the filled list. The mapping helpers read columns by position, resolve the
 * album's image through the injected picture cache and fall back to the album name for an empty
 * sort order. The synchronous GetAlbumsOld/GetAlbumFromReaderOld pair repeats the asynchronous
 * path step for step.
 */
using Helium.Models;
using System;
using System.Collections.Generic;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Dal.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Types;
using Helium.Abstractions.Interfaces;
using Helium.App.Models;
using Helium.Dal.Core;
using System.Data.Common;
using Helium.App.Models.Types;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Core.Utils;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Repositories
{
    public class AlbumRepository : RepositoryBase, IAlbumRepository
    {
        /// <summary>
        /// Injected picture cache shared by both mapping helpers; it supplies either an album's
        /// cached image filename or the default album image.
        /// </summary>
        private IPictureCache _pictureCache;
        #region Constructors

        /// <summary>
        /// Connection, logging, connection properties and the from-generator go to RepositoryBase;
        /// only the picture cache is kept here.
        /// </summary>
        public AlbumRepository(IConnection connection, IImLog log, IExtendedLogging extendedLogging, IPictureCache pictureCache, IConnectionProps connectionProps, IFromGenerator fromGenerator)
            : base(connection, log, extendedLogging, connectionProps, fromGenerator)
        {
            _pictureCache = pictureCache;
        }

        #endregion

        #region Public Functions
        public async Task<List<HeliumAlbum>> GetAlbumsAllAsync()
        {
            List<HeliumAlbum> res = new List<HeliumAlbum>();
            
            string sql = AlbumSqlRepository.GetCacheAlbumsAll(Connection.DatabaseType);

            List<DatabaseParameter> para1 = new List<DatabaseParameter>
            {
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
            };

            using (Connection conn = GetConnection)
            {
                // Both the reader and the connection are disposed when the method returns, so
                // every row is mapped into the list before that happens.
                await using (DbDataReader reader = await ExecuteReaderAsync(sql, conn, para1))
                {
                    while (await reader.ReadAsync())
                    {
                        res.Add(await GetAlbumFromReaderAsync(reader));
                    }

                    return res;
                }
            }
        }

        /// <summary>
        /// The inStatement and arg values are handed to the SQL builder and become part of the
        /// query text, so this call binds no parameters.
        /// </summary>
        public async Task<List<HeliumAlbum>> GetAlbumsAsync(string inStatement, string arg)
        {
            string sql = AlbumSqlRepository.GetCacheAlbumsOptimized(Connection.DatabaseType, inStatement, arg);
            List<HeliumAlbum> res = new List<HeliumAlbum>();

            using (Connection conn = GetConnection)
            {
                await using (DbDataReader reader = await ExecuteReaderAsync(sql, conn))
                {
                    while (await reader.ReadAsync())
                    {
                        res.Add(await GetAlbumFromReaderAsync(reader));
                    }

                    return res;
                }
            }
        }

        /// <summary>
        /// Same result as GetAlbumsAsync for the same arguments, but it blocks the calling thread
        /// on the reader.
        /// </summary>
        [Obsolete("Convert to async GetAlbumsOld")]
        public List<HeliumAlbum> GetAlbumsOld(string inStatement, string arg)
        {
            string sql = AlbumSqlRepository.GetCacheAlbumsOptimized(Connection.DatabaseType, inStatement, arg);
            List<HeliumAlbum> res = new List<HeliumAlbum>();

            using (Connection conn = GetConnection)
            {
                using (DbDataReader reader = ExecuteReader(sql, conn))
                {
                    while (reader.Read())
                    {
                        res.Add(GetAlbumFromReaderOld(reader));
                    }

                    return res;
                }
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Fills a HeliumAlbum from the current row by column position, so the query text must
        /// return its columns in this exact order.
        /// </summary>
        [Obsolete("Kill this code GetAlbumFromReaderOld")]
        private HeliumAlbum GetAlbumFromReaderOld(DbDataReader reader)
        {
            HeliumAlbum album = new HeliumAlbum
            {
                AlbumId = DbHelpers.GetDbInt(reader, 0),
                AlbumName = string.Intern(DbHelpers.GetDbString(reader, 1)),
                AlbumSortOrder = DbHelpers.GetDbString(reader, 2),
                AlbumSubtitle = DbHelpers.GetDbString(reader, 3),
                AlbumArtist = string.Intern(DbHelpers.GetDbString(reader, 4)),
                AlbumPicturePath = DbHelpers.GetDbString(reader, 5),
                AlbumLabel = string.Intern(DbHelpers.GetDbString(reader, 6)),
                TotalItems = DbHelpers.GetDbInt(reader, 7),
                TotalLength = DbHelpers.GetDbInt(reader, 8),
                TotalSize = DbHelpers.GetDbInt(reader, 9),
                ReleaseType = (byte)DbHelpers.GetDbByte(reader, 10),
                ReleaseYear = DbHelpers.GetDbInt(reader, 11),
                PartOfSeries = DbHelpers.GetDbString(reader, 12),
                TotalCds = DbHelpers.GetDbInt(reader, 13),
                ArtistSortOrder = DbHelpers.GetDbString(reader, 14),
                AlbumPath = DbHelpers.GetDbString(reader, 15),
                AddedDate = DbHelpers.GetDbDateTime(reader, 16),
                AlbumVersion = DbHelpers.GetDbString(reader, 17),
                RecordingYear = DbHelpers.GetDbInt(reader, 18),
                Rating = (byte)DbHelpers.GetDbByte(reader, 19)
                
            };

            // Only a stored value of exactly 1 marks a favourite; 0, 2 or any other value gives
            // false.
            int isFav = DbHelpers.GetDbInt(reader, 20);
            album.IsFavourite = isFav == 1;
            int flag = DbHelpers.GetDbInt(reader, 21);
            album.IsVA = flag == 1;
            flag = DbHelpers.GetDbInt(reader, 22);
            // ItemType keeps the raw integer from column 22, with no mapping to a flag.
            album.ItemType = flag;

            // A non-empty picture path selects the cache filename keyed by AlbumId; an empty or
            // null path gives the default album image.
            album.AlbumImage = !string.IsNullOrEmpty(album.AlbumPicturePath) ? _pictureCache.GetPictureCacheFilename(album.AlbumId, ImageCacheType.Album) : _pictureCache.GetDefaultImagePath(ImageCacheType.Album);

            if (string.IsNullOrEmpty(album.AlbumSortOrder))
            {
                album.AlbumSortOrder = album.AlbumName;
            }

            return album;

        }

        /// <summary>
        /// Async mapper used by both async list methods; columns 0 to 22 are read by position, so
        /// reordering the SELECT list in AlbumSqlRepository breaks every field after the change.
        /// </summary>
        private async Task<HeliumAlbum> GetAlbumFromReaderAsync(DbDataReader reader)
        {
            // Name, artist and label are interned so that albums with the same text share one
            // string instance; string.Intern throws on null, so these reads must yield a non-null
            // string.
            HeliumAlbum album = new HeliumAlbum
            {
                AlbumId = await DbHelpers.GetDbIntAsync(reader, 0, -1),
                AlbumName = string.Intern(await DbHelpers.GetDbStringAsync(reader, 1)),
                AlbumSortOrder = await DbHelpers.GetDbStringAsync(reader, 2),
                AlbumSubtitle = await DbHelpers.GetDbStringAsync(reader, 3),
                AlbumArtist = string.Intern(await DbHelpers.GetDbStringAsync(reader, 4)),
                AlbumPicturePath = await DbHelpers.GetDbStringAsync(reader, 5),
                AlbumLabel = string.Intern(await DbHelpers.GetDbStringAsync(reader, 6)),
                TotalItems = await DbHelpers.GetDbIntAsync(reader, 7, -1),
                TotalLength = await DbHelpers.GetDbIntAsync(reader, 8, -1),
                TotalSize = await DbHelpers.GetDbIntAsync(reader, 9, -1),
                ReleaseType = (byte)DbHelpers.GetDbByte(reader, 10),
                ReleaseYear = await DbHelpers.GetDbIntAsync(reader, 11, -1),
                PartOfSeries = await DbHelpers.GetDbStringAsync(reader,12),
                TotalCds = await DbHelpers.GetDbIntAsync(reader, 13, -1),
                ArtistSortOrder = await DbHelpers.GetDbStringAsync(reader, 14),
                AlbumPath = await DbHelpers.GetDbStringAsync(reader, 15),
                AddedDate = DbHelpers.GetDbDateTime(reader, 16),
                AlbumVersion = await DbHelpers.GetDbStringAsync(reader, 17),
                RecordingYear = await DbHelpers.GetDbIntAsync(reader, 18, -1),
                Rating = (byte)DbHelpers.GetDbByte(reader, 19)

            };

            // Column 20 becomes IsFavourite and column 21 becomes IsVA, each true only when the
            // stored value is exactly 1.
            int isFav = await DbHelpers.GetDbIntAsync(reader, 20, -1);
            album.IsFavourite = isFav == 1;
            int flag = await DbHelpers.GetDbIntAsync(reader, 21, -1);
            album.IsVA = flag == 1;
            flag = await DbHelpers.GetDbIntAsync(reader, 22, -1);
            album.ItemType = flag;

            // The picture path only chooses between the cached file and the default; the cached
            // filename itself is derived from the album id.
            album.AlbumImage = !string.IsNullOrEmpty(album.AlbumPicturePath) ? _pictureCache.GetPictureCacheFilename(album.AlbumId, ImageCacheType.Album) : _pictureCache.GetDefaultImagePath(ImageCacheType.Album);

            // An empty sort order falls back to the name, so an album named "Blue" with no sort
            // order sorts as "Blue".
            if (string.IsNullOrEmpty(album.AlbumSortOrder))
            {
                album.AlbumSortOrder = album.AlbumName;
            }

            return album;
        }
        #endregion

    }
}
