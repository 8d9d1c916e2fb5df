/*
 * Supplies SQL text for library synchronisation: sync folders, existing artists, files under a
 * path, and deletion of tracks, their child rows and albums. Only GetAllFilesInPath varies with
 * DatabaseTypes; the rest are shared strings whose named parameters are bound by the caller.
 */
using Helium.Abstractions.Types;

namespace Helium.Dal.Core.Repositories.Sql
{
    public static class UpdateLibrarySqlRepository
    {
        public static string GetSyncFolders()
        {
            return "SELECT AddPath_ID, Path FROM tblAddPaths ORDER BY Path";
        }

        public static string GetExistingArtists()
        {
            return "SELECT Artist_Id, ArtistName, ArtistSortOrder FROM tblArtists";
        }

        /// <summary>
        /// SQLite quotes the path column with backticks, PostgreSQL uses ILIKE for case-insensitive
        /// matching and every other type uses plain LIKE. All three return the same columns and
        /// skip rows that have a Parent_Detail_ID.
        /// </summary>
        public static string GetAllFilesInPath(DatabaseTypes database)
        {
            switch (database)
            {
                case DatabaseTypes.SQLite:
                    return "SELECT filename, ModifiedDate, filesize, path, detail_id, totalartists, artist, Album_ID, mixmaster, bps" +
                           " FROM tblDetail" +
                           " WHERE `path` LIKE @path" +
                           " AND Parent_Detail_ID IS NULL";
                case DatabaseTypes.PostgreSQL:
                    return "SELECT filename, ModifiedDate, filesize, path, detail_id, totalartists, artist, Album_ID, mixmaster, bps" +
                           " FROM tblDetail" +
                           " WHERE path ILIKE @path" +
                           " AND Parent_Detail_ID IS NULL ";
                default:
                    return "SELECT filename, ModifiedDate, filesize, path, detail_id, totalartists, artist, Album_ID, mixmaster, bps" +
                           " FROM tblDetail" +
                           " WHERE path LIKE @path" +
                           " AND Parent_Detail_ID IS NULL ";
            }
        }

        /// <summary>
        /// Matches path and filename exactly; unlike GetAllFilesInPath, it returns no bps column
        /// and applies no Parent_Detail_ID filter.
        /// </summary>
        public static string GetSpecificFile()
        {
            return "SELECT filename, ModifiedDate, filesize, path, detail_id, totalartists, artist, Album_ID, mixmaster FROM tblDetail WHERE path=@path AND filename=@filename ";
        }

        public static string GetArtistsForTrack()
        {
            return "SELECT Artist FROM tblArtist_x_Detail WHERE Detail_id=@detailid";
        }

        public static string DeleteItem()
        {
            return "DELETE FROM tblDetail WHERE detail_id = @detailid";
        }

        public static string DeleteItemSubtracks()
        {
            return "DELETE FROM tblDetail WHERE parent_detail_id = @detailid";
        }

        /// <summary>
        /// Returns the number of tracks in the album, for example 0 once its last track has been
        /// deleted.
        /// </summary>
        public static string GetFilesForAlbum()
        {
            return "SELECT count(detail_id) FROM tblDetail WHERE Album_ID=@albumid";
        }

        public static string DeleteAlbum()
        {
            return "DELETE FROM tblAlbums WHERE Album_ID=@albumid";
        }

        /// <summary>
        /// Unlike GetSyncFolders, returns each distinct path once and without its AddPath_ID.
        /// </summary>
        public static string GetRootPaths()
        {
            return @"SELECT DISTINCT path FROM tblAddPaths ORDER BY path";
        }
    }
}
