/*
 * Returns SQL that leads from a track's detail_id to its Album_ID, lists every distinct album id,
 * and lists the detail_ids of one album; the keyed queries bind @detailid or @albumid.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class AddRandomAlbumSqlRepository
    {
        public static string GetAlbumIdFromDetailId()
        {
            return $"SELECT Album_ID FROM tblDetail WHERE detail_id=@detailid";
        }

        public static string GetAllAlbumIds()
        {
            return $"SELECT DISTINCT Album_ID FROM tblAlbums";
        }

        public static string GetDetailIdsForAlbum()
        {
            return $"SELECT detail_id FROM tblDetail WHERE Album_ID=@albumid";
        }

    }
}
