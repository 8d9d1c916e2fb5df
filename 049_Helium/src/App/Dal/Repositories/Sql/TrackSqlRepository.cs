/*
 * Both methods build SQL text that joins tracks to their tblRating rows and run nothing
 * themselves, so the caller executes the string and binds any parameters.
 */
using Helium.App.Dal.SQL;

namespace Helium.App.Dal.Repositories.Sql;

public static class TrackSqlRepository
{
    /// <summary>
    /// whereArg is pasted after WHERE as it stands, so it must be a complete condition; rows are
    /// sorted by current_cd, then current_track.
    /// </summary>
    public static string GetAllTracks(string whereArg)
    {
        var sqlCommand = $"SELECT " +
                         $"{SqlConstants.AllDetailFieldsSelect()}" +
                         $"FROM tblDetail " +
                         $"INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID " +
                         $"WHERE {whereArg} " +
                         $"ORDER BY tblDetail.current_cd, tblDetail.current_track ";
        return sqlCommand;
    }

    public static string GetCacheTracksNoWhere()
    {
        var sqlCommand = $"SELECT " +
                         $"{SqlConstants.AllDetailFieldsSelect()}" +
                         $"FROM tblDetail " +
                         $"INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID " +
                         $"WHERE tblRating.User_id=@userid";
        return sqlCommand;
    }
}
