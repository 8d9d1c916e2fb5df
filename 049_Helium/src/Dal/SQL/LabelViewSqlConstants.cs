/*
 * Holds the SQL text for label records in tblLabels: loading, caching, creating, looking up by
 * name, parent and sublabel links, and updates. Most statements carry {0}/{1} format placeholders
 * that the caller fills in before running them, while SQL_UPDATE_LABEL_INFO uses named @
 * parameters instead.
 */
namespace Helium.Dal.SQL
{
    public static class LabelViewSqlConstants
    {
        /// <summary>
        /// {0} is the new picture path as it should appear in SQL and {1} is the label id.
        /// </summary>
        public const string SQL_UPDATE_LABEL_PICTURE = "UPDATE tblLabels SET tblLabels.LabelPicturePath={0} WHERE tblLabels.Label_id={1}";

        /// <summary>
        /// {0} takes a comma-separated id list, so "3,7" yields IN (3,7).
        /// </summary>
        public const string SQL_CACHE_LABELS = "SELECT tblLabels.Label_ID, tblLabels.country_id, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile " +
                                        "FROM tblLabels WHERE (tblLabels.Label_ID IN ({0}))";

        public const string SQL_GET_COUNTRIES = "SELECT country_id, countryname FROM tblCountries";

        /// <summary>
        /// Returns the same ten columns as SQL_CACHE_LABELS, but for every label.
        /// </summary>
        public const string SQL_CACHE_LABELS_NO_WHERE = "SELECT tblLabels.Label_ID, tblLabels.Country_ID, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile " +
                                                        "FROM tblLabels";

        /// <summary>
        /// Same text as SQL_CACHE_LABELS, differing only in the casing of Country_ID.
        /// </summary>
        public const string SQL_GET_LABELS_NO_DETAIL = "SELECT tblLabels.Label_ID, tblLabels.Country_ID, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile " +
                                                       "FROM tblLabels WHERE (tblLabels.Label_ID IN ({0}))";

        //  0 - WHERE clause
        public const string SQL_GET_LABEL_IDS = "SELECT DISTINCT Label_ID FROM tblLabels_x_Detail {0}";

        public const string SQL_CREATE_LABEL = "INSERT INTO tblLabels (LabelName) VALUES({0})";
        public const string SQL_GET_ALL_LABELS = "SELECT tblLabels.Label_ID, tblLabels.LabelName FROM tblLabels";
        public const string SQL_GET_LABEL_ID = "SELECT tblLabels.Label_ID FROM tblLabels WHERE tblLabels.LabelName={0}";
        /// <summary>
        /// Sets all seven columns in one statement, so every @ parameter needs a value, even when
        /// only one field changes.
        /// </summary>
        public const string SQL_UPDATE_LABEL_INFO = "UPDATE tblLabels SET Country_id = @countryId, Profile = @profile, Formed = @formed, Disbanded = @disbanded, LabelUrl = @labelUrl, ContactInfo = @contactInfo, ParentLabel = @parentLabel WHERE label_id=@labelId";

        public const string SQL_GET_PARENT_LABELS = "SELECT Label_ID, LabelName FROM tblLabels ORDER BY LabelName";
        /// <summary>
        /// Returns sublabel names, whereas SQL_GET_SUBLABEL_BY_ID returns their ids sorted by name.
        /// </summary>
        public const string SQL_GET_SUBLABELS = "SELECT labelname FROM tblLabels WHERE parentlabel = {0}";
        public const string SQL_GET_LABEL_BY_NAME = "SELECT label_id FROM tblLabels WHERE labelname={0}";
        public const string SQL_INSERT_LABEL = "INSERT INTO tblLabels (LabelName) VALUES ({0})";
        /// <summary>
        /// {0} is the parent label id and {1} is the label being moved under it.
        /// </summary>
        public const string SQL_SET_PARENT_LABEL = "UPDATE tblLabels SET ParentLabel = {0} WHERE label_id={1}";
        public const string SQL_GET_SUBLABEL_BY_ID = "SELECT label_id FROM tbllabels WHERE parentlabel={0} ORDER BY labelname";
    }
}
