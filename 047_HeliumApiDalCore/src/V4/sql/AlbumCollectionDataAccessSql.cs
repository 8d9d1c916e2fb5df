/*
 * Supplies SQL text for album collections: listing, renaming, creating and deleting rows in
 * tblAlbumCollections, and linking albums to collections through tblAlbumCollections_x_Albums.
 * Each method only returns a parameterized string, and the caller must supply the named parameters
 * that string uses.
 */
namespace Helium.Api.Dal.Core.V4.sql
{
    public static class AlbumCollectionDataAccessSql
    {
        public static string GetAll()
        {
            return "SELECT AlbumCollection_ID, CollectionName FROM tblAlbumCollections";
        }

        public static string GetByAlbum()
        {
            return "SELECT AlbumCollection_ID FROM tblAlbumCollections_x_Albums " +
                "WHERE Album_ID = @albumid";
        }

        /// <summary>
        /// Removes every collection link for one album while leaving the collections themselves in
        /// place.
        /// </summary>
        public static string DeleteByAlbum()
        {
            return "DELETE FROM tblAlbumCollections_x_Albums " +
                "WHERE Album_ID = @albumid";
        }

        public static string AddByAlbum()
        {
            return "INSERT INTO tblAlbumCollections_x_Albums (Album_ID, AlbumCollection_ID) " +
                "VALUES (@albumid, @albumcollectionid)";
        }

        public static string Update()
        {
            return "UPDATE tblAlbumCollections SET CollectionName=@name " +
                "WHERE AlbumCollection_ID=@albumcollectionid";
        }

        public static string Add()
        {
            return "INSERT INTO tblAlbumCollections (CollectionName) VALUES(@name)";
        }

        public static string DeleteFromCrossTable()
        {
            return "DELETE FROM tblAlbumCollections_x_Albums WHERE AlbumCollection_ID=@id";
        }

        public static string Delete()
        {
            return "DELETE FROM tblAlbumCollections WHERE AlbumCollection_ID=@id";
        }
    }
}
