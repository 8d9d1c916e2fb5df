/*
 * Reads and writes record-label rows in tblLabels, together with country names from tblCountries
 * and label-to-detail links in tblLabels_x_Detail. The two bulk loaders first fill a shared
 * id-to-name map of every label, then fetch a country map, then turn each full row into a
 * HeliumLabel through GetLabelFromReader, which uses both maps to resolve the country and parent
 * names. GetLabelFromReader therefore fills parent names only after one of those loaders has
 * filled the map on this instance. Lookups by name can create a missing label by inserting the
 * name and reading back its generated id. Label detail updates use typed parameters for each
 * database engine, while the other statements are built by string formatting.
 */
using Helium.App.Models;
using FromGenerator;
using Helium.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using Helium.App.Models.Types;
using Helium.Dal.Core;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Interfaces;
using Helium.Models;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;

namespace Helium.Dal.Repositories
{
    public class LabelViewRepository : RepositoryBase, ILabelViewDal
    {
        /// <summary>
        /// Id-to-name map of every label, rebuilt by GetLabels and GetLabelsAll and read by
        /// GetLabelFromReader to resolve parent names. It lives as long as the repository instance,
        /// so a later GetLabelOnly call sees whatever the last bulk load left in it.
        /// </summary>
        private readonly Dictionary<int, string> allLabelsDictionary = new Dictionary<int, string>();

        public LabelViewRepository(IConnection connection, ILog log, IExtendedLogging extendedLogging)
          : base(connection, log, extendedLogging)
        {
            log.SetClassName(nameof(LabelViewRepository));
        }

        /// <summary>
        /// Returns the id of the label with this exact name, or -1 when there is none and
        /// createIfNotExists is false. With createIfNotExists true, a missing name is inserted and
        /// its id is read back by name; if that read finds nothing, the -1 default given to
        /// ExecuteScalarAsInt is returned.
        /// </summary>
        public int GetLabelId(string label, bool createIfNotExists = false)
        {
            string sql = string.Format("SELECT {0}.{1} FROM {0} WHERE {0}.{2}={3}", "tblLabels", "Label_ID", "LabelName", DbHelpers.QuotedArg(label));
            int labelId = -1;
            using (DbDataReader reader = this.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    labelId = DbHelpers.GetDbInt(reader, 0);
                    // Only the first matching row is used; any further rows with the same name are
                    // ignored.
                    break;
                }
            }
            // The insert runs only when the lookup found nothing, so an existing name is never
            // added twice by this method.
            if (labelId == -1 && createIfNotExists)
            {
                sql = string.Format("INSERT INTO {0} ({1}) VALUES({2})", "tblLabels", "LabelName", DbHelpers.QuotedArg(label));
                this.ExecuteNonQuery(sql);
                sql = string.Format("SELECT {0}.{1} FROM {0} WHERE {0}.{2}={3}", "tblLabels", "Label_ID", "LabelName", DbHelpers.QuotedArg(label));
                labelId = this.ExecuteScalarAsInt(sql, -1);
            }
            return labelId;
        }

        /// <summary>
        /// Loads full HeliumLabel records for the ids listed in inStatement, which is pasted
        /// verbatim inside IN (...), for example "3,7,12" or a subquery; arg is not read. The first
        /// phase rebuilds the parent-name map from every label, so parents outside the requested
        /// set still resolve.
        /// </summary>
        public List<HeliumLabel> GetLabels(string inStatement, string arg)
        {
            Stopwatch stopwatch = new Stopwatch();
            // Clearing before the refill drops names of labels that were deleted since the
            // previous load.
            this.allLabelsDictionary.Clear();
            stopwatch.Start();
            string sql1 = string.Format("SELECT tblLabels.Label_ID, tblLabels.LabelName FROM tblLabels");
            List<HeliumLabel> labelList = new List<HeliumLabel>();
            using (DbDataReader reader = this.ExecuteReader(sql1))
            {
                while (reader.Read())
                {
                    int labelId = DbHelpers.GetDbInt(reader, 0);
                    string labelName = DbHelpers.GetDbString(reader, 1);
                    this.allLabelsDictionary[labelId] = labelName;
                }
            }
            // Each phase's elapsed milliseconds are logged, and Restart zeroes the stopwatch so
            // the second figure covers only the second phase.
            this.Log.Info("GetLabels(1): " + stopwatch.ElapsedMilliseconds);
            stopwatch.Restart();
            Dictionary<int, string> countries = this.GetCountries();
            // The column order here must match the ordinals read by GetLabelFromReader: id,
            // country, name, URL, picture, contact info, parent, formed, disbanded, profile.
            string sql2 = string.Format("SELECT tblLabels.Label_ID, tblLabels.country_id, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile FROM tblLabels WHERE (tblLabels.Label_ID IN ({0}))", inStatement);
            using (DbDataReader reader = this.ExecuteReader(sql2))
            {
                while (reader.Read())
                {
                    labelList.Add(this.GetLabelFromReader(reader, countries));
                }
            }
            this.Log.Info("GetLabels(2): " + stopwatch.ElapsedMilliseconds);
            stopwatch.Restart();
            return labelList;
        }

        /// <summary>
        /// Same two-phase load as GetLabels, but for every label. Each query runs on its own
        /// connection from GetConnection, which is disposed as soon as its reader has been read
        /// through.
        /// </summary>
        public List<HeliumLabel> GetLabelsAll()
        {
            Stopwatch stopwatch = new Stopwatch();
            this.allLabelsDictionary.Clear();
            stopwatch.Start();
            string sql1 = string.Format("SELECT tblLabels.Label_ID, tblLabels.LabelName FROM tblLabels");
            List<HeliumLabel> labelList = new List<HeliumLabel>();
            using (Connection localConnection = this.GetConnection)
            {
                using (DbDataReader reader = this.ExecuteReader(sql1, localConnection))
                {
                    while (reader.Read())
                    {
                        int labelId = DbHelpers.GetDbInt(reader, 0);
                        string labelName = DbHelpers.GetDbString(reader, 1);
                        this.allLabelsDictionary[labelId] = labelName;
                    }
                }
            }
            this.Log.Info("GetLabelsAll(1): " + stopwatch.ElapsedMilliseconds);
            stopwatch.Restart();
            Dictionary<int, string> countries = this.GetCountries();
            // Same ten-column order as in GetLabels, because GetLabelFromReader reads by position.
            string sql2 = string.Format("SELECT tblLabels.Label_ID, tblLabels.Country_ID, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile FROM tblLabels");
            using (Connection localConnection = this.GetConnection)
            {
                using (DbDataReader reader = this.ExecuteReader(sql2, localConnection))
                {
                    while (reader.Read())
                    {
                        labelList.Add(this.GetLabelFromReader(reader, countries));
                    }
                }
            }
            this.Log.Info("GetLabelsAll(2): " + stopwatch.ElapsedMilliseconds);
            stopwatch.Restart();
            return labelList;
        }

        /// <summary>
        /// Builds a country id-to-name map from tblCountries on a separate connection. If an id
        /// appears twice, the name read last is kept.
        /// </summary>
        private Dictionary<int, string> GetCountries()
        {
            Dictionary<int, string> countries = new Dictionary<int, string>();
            using (Connection localConnection = this.GetConnection)
            {
                using (DbDataReader reader = this.ExecuteReader("SELECT country_id, countryname FROM tblCountries", localConnection))
                {
                    while (reader.Read())
                        countries[DbHelpers.GetDbInt(reader, 0)] = DbHelpers.GetDbString(reader, 1);
                }
            }
            return countries;
        }

        /// <summary>
        /// Maps the current row of a reader with the ten-column layout used above into a new
        /// HeliumLabel. Country is set only for ids above zero, and ParentLabel only when the
        /// parent id is present in allLabelsDictionary; otherwise both keep their default values.
        /// </summary>
        public HeliumLabel GetLabelFromReader(DbDataReader reader, Dictionary<int, string> countries)
        {
            HeliumLabel heliumLabel = new HeliumLabel();
            heliumLabel.LabelId = DbHelpers.GetDbInt(reader, 0);
            int countryId = DbHelpers.GetDbInt(reader, 1);
            if (countryId > 0)
                heliumLabel.Country = countries[countryId];
            heliumLabel.LabelName = DbHelpers.GetDbString(reader, 2);
            heliumLabel.LabelUrl = DbHelpers.GetDbString(reader, 3);
            heliumLabel.LabelPicturePath = DbHelpers.GetDbString(reader, 4);
            heliumLabel.ContactInfo = DbHelpers.GetDbString(reader, 5);
            int parentKey = DbHelpers.GetDbInt(reader, 6);
            // A parent id of zero, a NULL id or an id not loaded into the map leaves ParentLabel
            // unset.
            if (allLabelsDictionary.ContainsKey(parentKey))
                heliumLabel.ParentLabel = allLabelsDictionary[parentKey];
            heliumLabel.Formed = DbHelpers.GetDbInt(reader, 7);
            heliumLabel.Disbanded = DbHelpers.GetDbInt(reader, 8);
            heliumLabel.Profile = DbHelpers.GetDbString(reader, 9);
            // A label with no stored picture gets the path of no-label.jpg under the application
            // base folder. The folder is ImagesDark when UseLightTheme is on and Images otherwise.
            // Interning lets every such label share a single string instance for that path.
            if (string.IsNullOrEmpty(heliumLabel.LabelPicturePath))
            {
                string imagesFolder = "Images";
                if (HeliumGlobal.Instance.UseLightTheme)
                    imagesFolder = "ImagesDark";
                string imagesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, imagesFolder);
                string noLabelPicture = Path.Combine(imagesPath, "no-label.jpg");
                heliumLabel.LabelPicturePath = string.Intern(noLabelPicture);
            }
            return heliumLabel;
        }

        /// <summary>
        /// Returns the distinct label ids in tblLabels_x_Detail. sqlArg is appended after the table
        /// name exactly as given, so it carries any WHERE or JOIN text; an empty string returns
        /// every linked label id.
        /// </summary>
        public List<int> GetLabelIds(string sqlArg)
        {
            string sql = string.Format("SELECT DISTINCT {0} FROM {1} {2}", "Label_ID", "tblLabels_x_Detail", sqlArg);
            List<int> labelIds = new List<int>();
            using (Connection localConnection = this.GetConnection)
            {
                using (DbDataReader reader = this.ExecuteReader(sql, localConnection))
                {
                    while (reader.Read())
                        labelIds.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }
            return labelIds;
        }

        /// <summary>
        /// Sets the stored picture path of one label. The file name goes through
        /// DbHelpers.QuotedArg, and the id is written into the statement as a number.
        /// </summary>
        public void UpdateLabelPicturePath(int labelId, string newFilename)
        {
            string sql = string.Format("UPDATE {0} SET {0}.{1}={2} WHERE {0}.{3}={4}", "tblLabels", "LabelPicturePath", DbHelpers.QuotedArg(newFilename), "Label_id", labelId);
            this.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Returns the label ids that match a WHERE-clause filter over tblLabels_x_Detail and any
        /// tables the filter refers to. FromGenerator builds the FROM clause from the select and
        /// filter text, and backslashes in the filter are adjusted for MySQL before use. A null or
        /// empty filter returns every distinct label id in tblLabels_x_Detail.
        /// </summary>
        public HashSet<int> GetFilteredLabelIds(string filter)
        {
            string sql = string.Empty;
            if (!string.IsNullOrEmpty(filter))
            {
                string select = "SELECT tblLabels_x_Detail.label_id ";
                var fromGenerator = new FromGenerator.FromGenerator(this.Log, false);
                string from = fromGenerator.GenerateFrom(select + " " + filter, "");
                sql = select + " FROM " + from + " WHERE " + DbHelpers.FixBackslashForMySql(filter, false);
            }
            else
                sql = string.Format("SELECT DISTINCT {0}.{1} FROM {0}", "tblLabels_x_Detail", "label_id");
            // The filtered query has no DISTINCT, so the HashSet is what collapses repeated ids
            // into one entry each.
            HashSet<int> labelIds = new HashSet<int>();
            using (DbDataReader reader = this.ExecuteReader(sql))
            {
                while (reader.Read())
                    labelIds.Add(DbHelpers.GetDbInt(reader, 0));
            }
            return labelIds;
        }

        /// <summary>
        /// Inserts a country name and returns its new id by looking the name up again. The scalar
        /// result is cast directly to int.
        /// </summary>
        public int CreateCountry(string country)
        {
            string sql = string.Format("INSERT INTO tblCountries (CountryName) VALUES ({0})", DbHelpers.QuotedArg(country));
            this.ExecuteNonQuery(sql);
            sql = string.Format("SELECT Country_id FROM tblCountries WHERE CountryName={0}", DbHelpers.QuotedArg(country));
            return (int)this.ExecuteScalar(sql);
        }

        /// <summary>
        /// Writes the editable fields of an existing label, matched by LabelId. A named parent is
        /// resolved by name and created if it is missing, so saving a label can add a new tblLabels
        /// row; this lookup runs before the update command is built.
        /// </summary>
        public void UpdateLabelInformation(HeliumLabel label)
        {
            int parentLabelId = -1;
            if (!string.IsNullOrEmpty(label.ParentLabel))
                parentLabelId = this.GetLabelId(label.ParentLabel, true);
            string cmdText = "UPDATE tblLabels SET Country_id = @countryId, Profile = @profile, Formed = @formed, Disbanded = @disbanded, LabelUrl = @labelUrl, ContactInfo = @contactInfo, ParentLabel = @parentLabel WHERE label_id=@labelId";
            DbCommand dbCommand = null;
            // A command of the type that matches the connection's engine is created on the shared
            // DatabaseConnection. The SQL Server command is given a CommandTimeout of 9999
            // seconds.
            switch (Connection.DatabaseType)
            {
                case Helium.Abstractions.Types.DatabaseTypes.SQLServerCompact:
                    dbCommand = new SqlCeCommand(cmdText, (SqlCeConnection)Connection.DatabaseConnection);
                    break;
                case Helium.Abstractions.Types.DatabaseTypes.SQLServer:
                    dbCommand = new SqlCommand(cmdText, (SqlConnection)Connection.DatabaseConnection)
                    {
                        CommandTimeout = 9999
                    };
                    break;
                case Helium.Abstractions.Types.DatabaseTypes.MySQL:
                    dbCommand = new MySqlCommand(cmdText, (MySqlConnection)Connection.DatabaseConnection);
                    break;
            }
            dbCommand.Parameters.Clear();
            switch (Connection.DatabaseType)
            {
                case Helium.Abstractions.Types.DatabaseTypes.SQLServerCompact:
                    ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@labelId", label.LabelId);
                    // A CountryId of -1 is stored as NULL, and so is a parentLabelId of -1 when no
                    // parent was named. Text fields are passed through DbHelpers.EmptyStr before
                    // binding.
                    if (label.CountryId == -1)
                        ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@countryId", DBNull.Value);
                    else
                        ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@countryId", label.CountryId);
                    ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@profile", DbHelpers.EmptyStr(label.Profile));
                    ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@formed", label.Formed);
                    ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@disbanded", label.Disbanded);
                    ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@labelUrl", DbHelpers.EmptyStr(label.LabelUrl));
                    ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@contactInfo", DbHelpers.EmptyStr(label.ContactInfo));
                    if (parentLabelId == -1)
                        ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@parentLabel", DBNull.Value);
                    else
                        ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@parentLabel", parentLabelId);
                    break;
                // Same parameters as the Compact branch. All three branches must be changed
                // together whenever a column is added to the UPDATE.
                case Helium.Abstractions.Types.DatabaseTypes.SQLServer:
                    ((SqlCommand)dbCommand).Parameters.AddWithValue("@labelId", label.LabelId);
                    if (label.CountryId == -1)
                        ((SqlCommand)dbCommand).Parameters.AddWithValue("@countryId", DBNull.Value);
                    else
                        ((SqlCommand)dbCommand).Parameters.AddWithValue("@countryId", label.CountryId);
                    ((SqlCommand)dbCommand).Parameters.AddWithValue("@profile", DbHelpers.EmptyStr(label.Profile));
                    ((SqlCommand)dbCommand).Parameters.AddWithValue("@formed", label.Formed);
                    ((SqlCommand)dbCommand).Parameters.AddWithValue("@disbanded", label.Disbanded);
                    ((SqlCommand)dbCommand).Parameters.AddWithValue("@labelUrl", DbHelpers.EmptyStr(label.LabelUrl));
                    ((SqlCommand)dbCommand).Parameters.AddWithValue("@contactInfo", DbHelpers.EmptyStr(label.ContactInfo));
                    if (parentLabelId == -1)
                        ((SqlCommand)dbCommand).Parameters.AddWithValue("@parentLabel", DBNull.Value);
                    else
                        ((SqlCommand)dbCommand).Parameters.AddWithValue("@parentLabel", parentLabelId);
                    break;
                // MySQL branch, again binding the same parameter names that appear in cmdText.
                case Helium.Abstractions.Types.DatabaseTypes.MySQL:
                    ((MySqlCommand)dbCommand).Parameters.AddWithValue("@labelId", label.LabelId);
                    if (label.CountryId == -1)
                        ((MySqlCommand)dbCommand).Parameters.AddWithValue("@countryId", DBNull.Value);
                    else
                        ((MySqlCommand)dbCommand).Parameters.AddWithValue("@countryId", label.CountryId);
                    ((MySqlCommand)dbCommand).Parameters.AddWithValue("@profile", DbHelpers.EmptyStr(label.Profile));
                    ((MySqlCommand)dbCommand).Parameters.AddWithValue("@formed", label.Formed);
                    ((MySqlCommand)dbCommand).Parameters.AddWithValue("@disbanded", label.Disbanded);
                    ((MySqlCommand)dbCommand).Parameters.AddWithValue("@labelUrl", DbHelpers.EmptyStr(label.LabelUrl));
                    ((MySqlCommand)dbCommand).Parameters.AddWithValue("@contactInfo", DbHelpers.EmptyStr(label.ContactInfo));
                    if (parentLabelId == -1)
                        ((MySqlCommand)dbCommand).Parameters.AddWithValue("@parentLabel", DBNull.Value);
                    else
                        ((MySqlCommand)dbCommand).Parameters.AddWithValue("@parentLabel", parentLabelId);
                    break;
            }
            // The command runs on the shared connection and is not disposed here.
            dbCommand.ExecuteNonQuery();
        }
        
        /// <summary>
        /// Lists every label as an id and display-name pair sorted by name, which suits a parent
        /// picker. The query runs again on every read of the property.
        /// </summary>
        public List<HeliumLabelContainer> GetParentLabels
        {
            get
            {
                List<HeliumLabelContainer> parentLabelContainerList = new List<HeliumLabelContainer>();
                string sql = string.Format("SELECT Label_ID, LabelName FROM {0} ORDER BY LabelName", "tblLabels");
                using (DbDataReader reader = this.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        HeliumLabelContainer labelContainer = new HeliumLabelContainer()
                        {
                            DisplayName = DbHelpers.GetDbString(reader, 1),
                            Id = DbHelpers.GetDbInt(reader, 0)
                        };
                        parentLabelContainerList.Add(labelContainer);
                    }
                }
                return parentLabelContainerList;
            }
        }

        /// <summary>
        /// Returns the names of labels whose parentlabel equals parentId, in whatever order the
        /// database returns them.
        /// </summary>
        public List<string> GetSublabels(int parentId)
        {
            List<string> sublabels = new List<string>();
            string sql = string.Format("SELECT labelname FROM tblLabels WHERE parentlabel = {0}", parentId);
            using (DbDataReader reader = this.ExecuteReader(sql))
            {
                while (reader.Read())
                    sublabels.Add(DbHelpers.GetDbString(reader, 0));
            }
            return sublabels;
        }

        /// <summary>
        /// Looks up the label by name and inserts it first if it is absent, then sets its parent to
        /// parentId. The parent id is written as given, without checking that such a label exists.
        /// </summary>
        public void SetParentLabelForLabel(string label, int parentId)
        {
            string sql = string.Format("SELECT label_id FROM tblLabels WHERE labelname={0}", DbHelpers.QuotedArg(label));
            int labelId = this.ExecuteScalarAsInt(sql, -1);
            if (labelId == -1)
            {
                sql = string.Format("INSERT INTO tblLabels (LabelName) VALUES ({0})", DbHelpers.QuotedArg(label));
                this.ExecuteNonQuery(sql);
                sql = string.Format("SELECT label_id FROM tblLabels WHERE labelname={0}", DbHelpers.QuotedArg(label));
                labelId = this.ExecuteScalarAsInt(sql, -1);
            }
            sql = string.Format("UPDATE tblLabels SET ParentLabel = {0} WHERE label_id={1}", parentId, labelId);
            this.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Returns the ids of the child labels of parentId, sorted by label name.
        /// </summary>
        public List<int> GetSublabelsForLabel(int parentId)
        {
            List<int> sublabelIds = new List<int>();
            string sql = string.Format("SELECT label_id FROM tbllabels WHERE parentlabel={0} ORDER BY labelname", parentId);
            using (DbDataReader reader = this.ExecuteReader(sql))
            {
                while (reader.Read())
                    sublabelIds.Add(DbHelpers.GetDbInt(reader, 0));
            }
            return sublabelIds;
        }

        /// <summary>
        /// Loads a single label by id, or returns null when no row matches. It does not rebuild
        /// allLabelsDictionary, so ParentLabel is filled only if an earlier bulk load on this
        /// instance included the parent.
        /// </summary>
        public HeliumLabel GetLabelOnly(int id)
        {
            HeliumLabel heliumLabel = null;
            Dictionary<int, string> countries = this.GetCountries();
            string sql = string.Format("SELECT tblLabels.Label_ID, tblLabels.Country_ID, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile FROM tblLabels WHERE (tblLabels.Label_ID IN ({0}))", id);
            using (DbDataReader reader = this.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    heliumLabel = this.GetLabelFromReader(reader, countries);
                    break;
                }
            }
            return heliumLabel;
        }
    }
}
