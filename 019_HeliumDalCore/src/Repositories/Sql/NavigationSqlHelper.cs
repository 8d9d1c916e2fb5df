/*
 * Each query returns the id itself when a row with that id exists and no rows otherwise, so a
 * caller tests existence by whether anything came back.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class NavigationSqlHelper
    {
        public static string GetArtistExists()
        {
            return "SELECT artist_id FROM tblArtists WHERE artist_id=@artistid";
        }

        public static string GetAlbumExists()
        {
            return "SELECT Album_ID FROM tblAlbums WHERE Album_ID=@albumid";
        }

        public static string GetTrackExists()
        {
            return "SELECT detail_id FROM tblDetail WHERE detail_id=@detailid";
        }

        public static string GetLabelExists()
        {
            return "SELECT label_id FROM tblLabels WHERE label_id=@labelid";
        }
    }
}
