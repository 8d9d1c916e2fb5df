/*
 * Supplies SQL text for label lookups, label and country creation, label detail edits,
 * parent/sub-label links and the label-to-detail mapping, keyed by DatabaseTypes like the other
 * repositories here. All four supported engines share every statement, and unsupported values
 * return an empty string. Two methods build their statements by inserting caller-supplied text,
 * either an id list or a where clause, rather than binding parameters. Label hierarchy lives in
 * tblLabels.parentlabel, which the sub-label queries read and SetParentLabel writes.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Dal.Repositories.Sql;
public static class LabelViewSqlRepository
{
    public static string GetLabelId(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

            @"SELECT tblLabels.Label_ID 
                  FROM tblLabels 
                  WHERE tblLabels.LabelName=@labelname",

            _ =>
                string.Empty
        };
    }
    public static string CreateLabel(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

            "INSERT INTO tblLabels (LabelName) VALUES(@labelname)",

            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// Returns every label's id and name sorted by name, with no other columns.
    /// </summary>
    public static string GetAllLabels(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

            @"SELECT tblLabels.Label_ID, tblLabels.LabelName 
                FROM tblLabels ORDER BY tblLabels.LabelName",

            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// Reads the whole country list with no order specified, so row order depends on the engine.
    /// </summary>
    public static string GetCountries(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

            @"SELECT country_id, countryname FROM tblCountries",

            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// An empty or null inStatement returns the unfiltered statement, which loads all labels.
    /// Otherwise the text is placed as-is inside IN (...), so it must be a ready-made
    /// comma-separated id list, for example "3,7,12".
    /// </summary>
    public static string GetCacheLabels(DatabaseTypes database, string inStatement)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                string.IsNullOrEmpty(inStatement) ?
                    @"SELECT tblLabels.Label_ID, tblLabels.Country_ID, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile FROM tblLabels" :
                    @$"SELECT tblLabels.Label_ID, tblLabels.country_id, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, 
                    tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile 
                    FROM tblLabels WHERE (tblLabels.Label_ID IN ({inStatement}))",

            _ =>
                string.Empty
        };
    }
    /// <summary>
    /// whereArg is appended right after the table name, so it must begin with WHERE or be empty. An
    /// empty string returns every distinct label id that has a detail link.
    /// </summary>
    public static string GetLabelIds(DatabaseTypes database, string whereArg)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

                "SELECT DISTINCT Label_ID FROM tblLabels_x_Detail " + whereArg,

            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// Writes only the picture path for one label; the other columns are set through
    /// UpdateLabelInfo.
    /// </summary>
    public static string UpdateLabelPicture(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                @"UPDATE tblLabels SET LabelPicturePath=@path WHERE Label_id=@labelid",

            _ =>
                string.Empty
        };
    }
    public static string CreateCountry(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                @"INSERT INTO tblCountries (CountryName) VALUES (@country)",

            _ =>
                string.Empty
        };
    }

    public static string GetCountryIdByName(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                @"SELECT Country_id FROM tblCountries WHERE CountryName=@country",

            _ =>
                string.Empty
        };
    }

    public static string GetSubLabels(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
            @"SELECT labelname 
                  FROM tblLabels 
                  WHERE parentlabel = @parentlabel",

            _ =>
                string.Empty
        };

    }
    /// <summary>
    /// Returns sub-label ids sorted by label name, so callers get them in display order.
    /// </summary>
    public static string GetSubLabelsForParentLabel(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

            "SELECT label_id FROM tbllabels WHERE parentlabel=@parentlabel ORDER BY labelname",


            _ =>
                string.Empty
        };

    }

    /// <summary>
    /// Selects the same columns as the filtered branch of GetCacheLabels, but it always adds the IN
    /// filter and has no path without a filter.
    /// </summary>
    public static string GetLabelsNoDetail(DatabaseTypes database, string inStatement)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

                @$"SELECT tblLabels.Label_ID, tblLabels.Country_ID, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile FROM tblLabels WHERE (tblLabels.Label_ID IN ({inStatement}))",

            _ =>
                string.Empty
        };

    }

    /// <summary>
    /// DISTINCT keeps each label/detail pair once, even if the link table holds repeated rows.
    /// </summary>
    public static string GetLabelDetailMapper(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>

                "SELECT DISTINCT Label_id, Detail_Id FROM tblLabels_x_detail",


            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// Overwrites all seven columns together, so any value the caller passes as null replaces what
    /// is stored; LabelName and LabelPicturePath are left unchanged.
    /// </summary>
    public static string UpdateLabelInfo(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                @"UPDATE tblLabels SET Country_id = @countryId, Profile = @profile, Formed = @formed, Disbanded = @disbanded, LabelUrl = @labelUrl, ContactInfo = @contactInfo, ParentLabel = @parentLabel WHERE label_id=@labelId",

            _ =>
                string.Empty
        };
    }

    public static string GetLabelIdByName(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                @"SELECT label_id FROM tblLabels WHERE labelname=@labelname",

            _ =>
                string.Empty
        };
    }

    /// <summary>
    /// Sets or replaces one label's parent by id; it is the writer for the parentlabel column that
    /// the sub-label queries read.
    /// </summary>
    public static string SetParentLabel(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                @"UPDATE tblLabels SET ParentLabel = @parentid WHERE label_id=@labelid",

            _ =>
                string.Empty
        };
    }
    /// <summary>
    /// Goes from a label to its details, then to artists on those details. DISTINCT makes an artist
    /// on many of the label's details appear once.
    /// </summary>
    public static string GetArtistsFromLabel(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.SQLite or
            DatabaseTypes.SQLServer or
            DatabaseTypes.MySQL or
            DatabaseTypes.PostgreSQL =>
                @"select distinct tblartist_x_detail.artist_id
                    from
                    tblartist_x_detail
                    inner join tbldetail on 
                    tblartist_x_detail.detail_id = tbldetail.detail_id
                    inner join tbllabels_x_detail on 
                    tbllabels_x_detail.detail_id = tbldetail.detail_id
                    where tbllabels_x_detail.label_id = @labelid",

            _ =>
                string.Empty
        };
    }
}
