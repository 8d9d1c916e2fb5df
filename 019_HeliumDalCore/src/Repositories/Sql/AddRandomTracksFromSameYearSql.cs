/*
 * Reads a track's relyear through @detailid, then every track with that year; the year is
 * formatted into the second query as an integer.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class AddRandomTracksFromSameYearSql
    {
        public static string GetYearForTrack()
        {
            return "SELECT relyear FROM tblDetail WHERE Detail_ID=@detailid";
        }

        public static string GetTracksFromYear(int year)
        {
            return $"SELECT Detail_ID FROM tblDetail WHERE relyear={year}";
        }
    }
}
