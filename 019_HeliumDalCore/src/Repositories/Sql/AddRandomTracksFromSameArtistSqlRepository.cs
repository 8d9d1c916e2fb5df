/*
 * Two queries find the artist at OrderNumber 1 of a track, then all tracks where that artist also
 * sits at OrderNumber 1; the second formats the integer id straight into the text.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class AddRandomTracksFromSameArtistSqlRepository
    {
        public static string GetArtistIdFromDetailId()
        {
            return $"SELECT Artist_ID FROM tblArtist_x_Detail WHERE Detail_ID=@detailid AND OrderNumber=1";
        }

        public static string GetTracksFromArtist(int artistId)
        {
            return $"SELECT Detail_ID FROM tblArtist_x_Detail WHERE Artist_ID={artistId} AND OrderNumber=1";
        }
    }
}
