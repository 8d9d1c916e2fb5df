/*
 * Returns SQL listing the Detail_ID of every tblDetail row, with no filter.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class AddRandomTracksRepositorySql
    {
        public static string GetAllTracks()
        {
            return $"SELECT Detail_ID FROM tblDetail";
        }
    }
}
