/*
 * Assembles the label queries from three shared fragments: the column list, the FROM clause with
 * its joins, and the has-tracks condition. Each fragment ends with a space, so plain concatenation
 * yields valid SQL.
 */
namespace Helium.Api.Dal.Core.sql;

/// <summary>
/// Queries of LabelDataAccess; values are passed as parameters.
/// </summary>
public static class LabelDataAccessSql
{
    /// <summary>
    /// Thirteen columns in a fixed order that LabelDataAccess reads by ordinal. NumberOfTracks
    /// counts all of the label's track links through a correlated subquery.
    /// </summary>
    private const string LABEL_FIELDS =
        "tblLabels.Label_ID, tblLabels.LabelName, tblLabels.Profile, tblLabels.LabelURL, tblLabels.ContactInfo, tblLabels.ParentLabel, " +
        "parent.LabelName AS ParentLabelName, tblLabels.Country_ID, tblCountries.CountryName, tblLabels.Formed, tblLabels.Disbanded, tblLabels.LabelPicturePath, " +
        "(SELECT COUNT(tblLabels_x_Detail.Detail_ID) FROM tblLabels_x_Detail WHERE tblLabels_x_Detail.Label_ID = tblLabels.Label_ID) AS NumberOfTracks ";

    /// <summary>
    /// The table joins itself under the alias parent to fetch the parent's name. Both joins are
    /// LEFT, so labels without a parent or country remain.
    /// </summary>
    private const string LABEL_FROM =
        "FROM tblLabels LEFT JOIN tblLabels parent ON parent.Label_ID = tblLabels.ParentLabel " +
        "LEFT JOIN tblCountries ON tblCountries.Country_ID = tblLabels.Country_ID ";

    /// <summary>
    /// A label qualifies only with a non-empty name and at least one linked track.
    /// </summary>
    private const string HAS_TRACKS =
        "tblLabels.LabelName IS NOT NULL AND tblLabels.LabelName <> '' AND EXISTS (SELECT 1 FROM tblLabels_x_Detail WHERE tblLabels_x_Detail.Label_ID = tblLabels.Label_ID) ";

    /// <summary>
    /// Labels that have tracks, by name.
    /// </summary>
    public static string GetAll()
    {
        return "SELECT " + LABEL_FIELDS + LABEL_FROM + "WHERE " + HAS_TRACKS + "ORDER BY tblLabels.LabelName";
    }

    public static string GetByLetter()
    {
        return "SELECT " + LABEL_FIELDS + LABEL_FROM + "WHERE " + HAS_TRACKS + "AND tblLabels.LabelName LIKE @letter ORDER BY tblLabels.LabelName";
    }

    public static string GetById()
    {
        return "SELECT " + LABEL_FIELDS + LABEL_FROM + "WHERE tblLabels.Label_ID = @labelid";
    }

    public static string GetSubLabels()
    {
        return "SELECT " + LABEL_FIELDS + LABEL_FROM + "WHERE tblLabels.ParentLabel = @labelid ORDER BY tblLabels.LabelName";
    }

    /// <summary>
    /// Tracks, albums, artists and play length of the label's tracks.
    /// </summary>
    public static string GetTotals()
    {
        // COUNT DISTINCT gives the number of albums and artists among the label's tracks. Without
        // GROUP BY the query always returns one row, and the SUM is NULL when the label has no
        // tracks.
        return "SELECT COUNT(tblDetail.Detail_ID), COUNT(DISTINCT tblDetail.Album_ID), COUNT(DISTINCT tblDetail.artist), SUM(tblDetail.songlength) " +
               "FROM tblLabels_x_Detail INNER JOIN tblDetail ON tblDetail.Detail_ID = tblLabels_x_Detail.Detail_ID WHERE tblLabels_x_Detail.Label_ID = @labelid";
    }

    /// <summary>
    /// The user's average rating over the rated tracks of the label, and how many are favourites.
    /// </summary>
    public static string GetUserTotals()
    {
        // The CASE without ELSE turns ratings of 0 or below into NULL, which AVG ignores. The
        // inner join keeps only tracks that have a rating row for this user.
        return "SELECT AVG(CASE WHEN tblRating.Rating > 0 THEN tblRating.Rating END), SUM(CASE WHEN tblRating.isfavourite = 1 THEN 1 ELSE 0 END) " +
               "FROM tblLabels_x_Detail INNER JOIN tblRating ON tblRating.Detail_ID = tblLabels_x_Detail.Detail_ID " +
               "WHERE tblLabels_x_Detail.Label_ID = @labelid AND tblRating.User_ID = @userid";
    }

    public static string GetLabelIdByName()
    {
        return "SELECT Label_ID FROM tblLabels WHERE LabelName = @labelname";
    }
}
