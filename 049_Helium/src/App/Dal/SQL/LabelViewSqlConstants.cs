/*
 * Holds SQL text for reading and changing record labels in tblLabels and their links to tracks.
 * Statements with {0} or {1} are filled by string formatting, so any name passed in must already
 * be a quoted SQL literal. SQL_UPDATE_LABEL_INFO instead uses named @ parameters, which must be
 * bound on the command.
 */
namespace Helium.App.Dal.SQL
{
    public static class LabelViewSqlConstants
    {
        public const string SQL_UPDATE_LABEL_PICTURE = "UPDATE tblLabels SET LabelPicturePath={0} WHERE Label_id={1}";
        /// <summary>
        /// {0} takes a comma-separated list of label ids for the IN clause.
        /// </summary>
        public const string SQL_CACHE_LABELS = "SELECT tblLabels.Label_ID, tblLabels.country_id, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile " +
            "FROM tblLabels WHERE (tblLabels.Label_ID IN ({0}))";
        public const string SQL_GET_COUNTRIES = "SELECT country_id, countryname FROM tblCountries";

        public const string SQL_CACHE_LABELS_NO_WHERE = "SELECT tblLabels.Label_ID, tblLabels.Country_ID, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, " +
            "tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile FROM tblLabels";
        /// <summary>
        /// Built from the no-where text, so its columns follow any change made there.
        /// </summary>
        public const string SQL_GET_LABELS_NO_DETAIL = SQL_CACHE_LABELS_NO_WHERE + " WHERE (tblLabels.Label_ID IN ({0}))";

        /// <summary>
        /// {0} is a whole clause, such as a WHERE, not a single value. An empty string returns
        /// every linked label id, and DISTINCT collapses a label linked to many tracks into one
        /// row.
        /// </summary>
        public const string SQL_GET_LABEL_IDS = "SELECT DISTINCT Label_ID FROM tblLabels_x_Detail {0}";

        public const string SQL_CREATE_LABEL = "INSERT INTO tblLabels (LabelName) VALUES({0})";

        public const string SQL_GET_ALL_LABELS = "SELECT tblLabels.Label_ID, tblLabels.LabelName FROM tblLabels";

        public const string SQL_GET_LABEL_ID = "SELECT tblLabels.Label_ID FROM tblLabels WHERE tblLabels.LabelName={0}";

        public const string SQL_UPDATE_LABEL_INFO = "UPDATE tblLabels SET Country_id = @countryId, Profile = @profile, Formed = @formed, Disbanded = @disbanded, LabelUrl = @labelUrl, ContactInfo = @contactInfo, ParentLabel = @parentLabel WHERE label_id=@labelId";

        public const string SQL_GET_PARENT_LABELS = "SELECT Label_ID, LabelName FROM tblLabels ORDER BY LabelName";

        /// <summary>
        /// {0} is the parent label id; only names come back, unsorted.
        /// </summary>
        public const string SQL_GET_SUBLABELS = "SELECT labelname FROM tblLabels WHERE parentlabel = {0}";

        public const string SQL_GET_LABEL_BY_NAME = "SELECT label_id FROM tblLabels WHERE labelname={0}";

        public const string SQL_INSERT_LABEL = "INSERT INTO tblLabels (LabelName) VALUES ({0})";

        /// <summary>
        /// {0} is the parent label id stored on label {1}.
        /// </summary>
        public const string SQL_SET_PARENT_LABEL = "UPDATE tblLabels SET ParentLabel = {0} WHERE label_id={1}";

        /// <summary>
        /// Same filter as SQL_GET_SUBLABELS but returns ids, ordered by label name.
        /// </summary>
        public const string SQL_GET_SUBLABEL_BY_ID = "SELECT label_id FROM tbllabels WHERE parentlabel={0} ORDER BY labelname";
    }
}
