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
        private readonly Dictionary<int, string> allLabelsDictionary = new Dictionary<int, string>();

        public LabelViewRepository(IConnection connection, ILog log, IExtendedLogging extendedLogging)
          : base(connection, log, extendedLogging)
        {
            log.SetClassName(nameof(LabelViewRepository));
        }

        public int GetLabelId(string label, bool createIfNotExists = false)
        {
            string sql = string.Format("SELECT {0}.{1} FROM {0} WHERE {0}.{2}={3}", "tblLabels", "Label_ID", "LabelName", DbHelpers.QuotedArg(label));
            int num = -1;
            using (DbDataReader dbDataReader = this.ExecuteReader(sql))
            {
                while (dbDataReader.Read())
                {
                    num = DbHelpers.GetDbInt(dbDataReader, 0);
                    break;
                }
            }
            if (num == -1 && createIfNotExists)
            {
                sql = string.Format("INSERT INTO {0} ({1}) VALUES({2})", "tblLabels", "LabelName", DbHelpers.QuotedArg(label));
                this.ExecuteNonQuery(sql);
                sql = string.Format("SELECT {0}.{1} FROM {0} WHERE {0}.{2}={3}", "tblLabels", "Label_ID", "LabelName", DbHelpers.QuotedArg(label));
                num = this.ExecuteScalarAsInt(sql, -1);
            }
            return num;
        }

        public List<HeliumLabel> GetLabels(string inStatement, string arg)
        {
            Stopwatch stopwatch = new Stopwatch();
            this.allLabelsDictionary.Clear();
            stopwatch.Start();
            string sql1 = string.Format("SELECT tblLabels.Label_ID, tblLabels.LabelName FROM tblLabels");
            List<HeliumLabel> labelList = new List<HeliumLabel>();
            using (DbDataReader reader = this.ExecuteReader(sql1))
            {
                while (reader.Read())
                {
                    int dbInt = DbHelpers.GetDbInt(reader, 0);
                    string dbString = DbHelpers.GetDbString(reader, 1);
                    this.allLabelsDictionary[dbInt] = dbString;
                }
            }
            this.Log.Info("GetLabels(1): " + stopwatch.ElapsedMilliseconds);
            stopwatch.Restart();
            Dictionary<int, string> countries = this.GetCountries();
            string sql2 = string.Format("SELECT tblLabels.Label_ID, tblLabels.country_id, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile FROM tblLabels WHERE (tblLabels.Label_ID IN ({0}))", inStatement);
            using (DbDataReader dbDataReader = this.ExecuteReader(sql2))
            {
                while (dbDataReader.Read())
                {
                    labelList.Add(this.GetLabelFromReader(dbDataReader, countries));
                }
            }
            this.Log.Info("GetLabels(2): " + stopwatch.ElapsedMilliseconds);
            stopwatch.Restart();
            return labelList;
        }

        public List<HeliumLabel> GetLabelsAll()
        {
            Stopwatch stopwatch = new Stopwatch();
            this.allLabelsDictionary.Clear();
            stopwatch.Start();
            string sql1 = string.Format("SELECT tblLabels.Label_ID, tblLabels.LabelName FROM tblLabels");
            List<HeliumLabel> labelList = new List<HeliumLabel>();
            using (Connection getConnection = this.GetConnection)
            {
                using (DbDataReader reader = this.ExecuteReader(sql1, getConnection))
                {
                    while (reader.Read())
                    {
                        int dbInt = DbHelpers.GetDbInt(reader, 0);
                        string dbString = DbHelpers.GetDbString(reader, 1);
                        this.allLabelsDictionary[dbInt] = dbString;
                    }
                }
            }
            this.Log.Info("GetLabelsAll(1): " + stopwatch.ElapsedMilliseconds);
            stopwatch.Restart();
            Dictionary<int, string> countries = this.GetCountries();
            string sql2 = string.Format("SELECT tblLabels.Label_ID, tblLabels.Country_ID, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile FROM tblLabels");
            using (Connection getConnection = this.GetConnection)
            {
                using (DbDataReader dbDataReader = this.ExecuteReader(sql2, getConnection))
                {
                    while (dbDataReader.Read())
                    {
                        HeliumLabel labelFromReader = this.GetLabelFromReader(dbDataReader, countries);
                        labelList.Add(labelFromReader);
                    }
                }
            }
            this.Log.Info("GetLabelsAll(2): " + stopwatch.ElapsedMilliseconds);
            stopwatch.Restart();
            return labelList;
        }

        private Dictionary<int, string> GetCountries()
        {
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            using (Connection getConnection = this.GetConnection)
            {
                using (DbDataReader reader = this.ExecuteReader("SELECT country_id, countryname FROM tblCountries", getConnection))
                {
                    while (reader.Read())
                        dictionary[DbHelpers.GetDbInt(reader, 0)] = DbHelpers.GetDbString(reader, 1);
                }
            }
            return dictionary;
        }

        public HeliumLabel GetLabelFromReader(DbDataReader reader, Dictionary<int, string> countries)
        {
            HeliumLabel heliumLabel = new HeliumLabel();
            heliumLabel.LabelId = DbHelpers.GetDbInt(reader, 0);
            int dbInt = DbHelpers.GetDbInt(reader, 1);
            if (dbInt > 0)
                heliumLabel.Country = countries[dbInt];
            heliumLabel.LabelName = DbHelpers.GetDbString(reader, 2);
            heliumLabel.LabelUrl = DbHelpers.GetDbString(reader, 3);
            heliumLabel.LabelPicturePath = DbHelpers.GetDbString(reader, 4);
            heliumLabel.ContactInfo = DbHelpers.GetDbString(reader, 5);
            int parentKey = DbHelpers.GetDbInt(reader, 6);
            if (allLabelsDictionary.ContainsKey(parentKey))
                heliumLabel.ParentLabel = allLabelsDictionary[parentKey];
            heliumLabel.Formed = DbHelpers.GetDbInt(reader, 7);
            heliumLabel.Disbanded = DbHelpers.GetDbInt(reader, 8);
            heliumLabel.Profile = DbHelpers.GetDbString(reader, 9);
            if (string.IsNullOrEmpty(heliumLabel.LabelPicturePath))
            {
                string str = "Images";
                if (HeliumGlobal.Instance.UseLightTheme)
                    str = "ImagesDark";
                string path2 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, str);
                string path1 = Path.Combine(path2, "no-label.jpg");
                heliumLabel.LabelPicturePath = string.Intern(path1);
            }
            return heliumLabel;
        }

        public List<int> GetLabelIds(string sqlArg)
        {
            string sql = string.Format("SELECT DISTINCT {0} FROM {1} {2}", "Label_ID", "tblLabels_x_Detail", sqlArg);
            List<int> intList = new List<int>();
            using (Connection getConnection = this.GetConnection)
            {
                using (DbDataReader reader = this.ExecuteReader(sql, getConnection))
                {
                    while (reader.Read())
                        intList.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }
            return intList;
        }

        public void UpdateLabelPicturePath(int labelId, string newFilename)
        {
            string sql = string.Format("UPDATE {0} SET {0}.{1}={2} WHERE {0}.{3}={4}", "tblLabels", "LabelPicturePath", DbHelpers.QuotedArg(newFilename), "Label_id", labelId);
            this.ExecuteNonQuery(sql);
        }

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
            HashSet<int> intSet = new HashSet<int>();
            using (DbDataReader dbDataReader = this.ExecuteReader(sql))
            {
                while (dbDataReader.Read())
                    intSet.Add(DbHelpers.GetDbInt(dbDataReader, 0));
            }
            return intSet;
        }

        public int CreateCountry(string country)
        {
            string sql = string.Format("INSERT INTO tblCountries (CountryName) VALUES ({0})", DbHelpers.QuotedArg(country));
            this.ExecuteNonQuery(sql);
            sql = string.Format("SELECT Country_id FROM tblCountries WHERE CountryName={0}", DbHelpers.QuotedArg(country));
            return (int)this.ExecuteScalar(sql);
        }

        public void UpdateLabelInformation(HeliumLabel label)
        {
            int num = -1;
            if (!string.IsNullOrEmpty(label.ParentLabel))
                num = this.GetLabelId(label.ParentLabel, true);
            string cmdText = "UPDATE tblLabels SET Country_id = @countryId, Profile = @profile, Formed = @formed, Disbanded = @disbanded, LabelUrl = @labelUrl, ContactInfo = @contactInfo, ParentLabel = @parentLabel WHERE label_id=@labelId";
            DbCommand dbCommand = null;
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
                    if (label.CountryId == -1)
                        ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@countryId", DBNull.Value);
                    else
                        ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@countryId", label.CountryId);
                    ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@profile", DbHelpers.EmptyStr(label.Profile));
                    ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@formed", label.Formed);
                    ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@disbanded", label.Disbanded);
                    ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@labelUrl", DbHelpers.EmptyStr(label.LabelUrl));
                    ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@contactInfo", DbHelpers.EmptyStr(label.ContactInfo));
                    if (num == -1)
                        ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@parentLabel", DBNull.Value);
                    else
                        ((SqlCeCommand)dbCommand).Parameters.AddWithValue("@parentLabel", num);
                    break;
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
                    if (num == -1)
                        ((SqlCommand)dbCommand).Parameters.AddWithValue("@parentLabel", DBNull.Value);
                    else
                        ((SqlCommand)dbCommand).Parameters.AddWithValue("@parentLabel", num);
                    break;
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
                    if (num == -1)
                        ((MySqlCommand)dbCommand).Parameters.AddWithValue("@parentLabel", DBNull.Value);
                    else
                        ((MySqlCommand)dbCommand).Parameters.AddWithValue("@parentLabel", num);
                    break;
            }
            dbCommand.ExecuteNonQuery();
        }
        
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

        public List<string> GetSublabels(int parentId)
        {
            List<string> stringList = new List<string>();
            string sql = string.Format("SELECT labelname FROM tblLabels WHERE parentlabel = {0}", parentId);
            using (DbDataReader reader = this.ExecuteReader(sql))
            {
                while (reader.Read())
                    stringList.Add(DbHelpers.GetDbString(reader, 0));
            }
            return stringList;
        }

        public void SetParentLabelForLabel(string label, int parentId)
        {
            string sql = string.Format("SELECT label_id FROM tblLabels WHERE labelname={0}", DbHelpers.QuotedArg(label));
            int num = this.ExecuteScalarAsInt(sql, -1);
            if (num == -1)
            {
                sql = string.Format("INSERT INTO tblLabels (LabelName) VALUES ({0})", DbHelpers.QuotedArg(label));
                this.ExecuteNonQuery(sql);
                sql = string.Format("SELECT label_id FROM tblLabels WHERE labelname={0}", DbHelpers.QuotedArg(label));
                num = this.ExecuteScalarAsInt(sql, -1);
            }
            sql = string.Format("UPDATE tblLabels SET ParentLabel = {0} WHERE label_id={1}", parentId, num);
            this.ExecuteNonQuery(sql);
        }

        public List<int> GetSublabelsForLabel(int parentId)
        {
            List<int> intList = new List<int>();
            string sql = string.Format("SELECT label_id FROM tbllabels WHERE parentlabel={0} ORDER BY labelname", parentId);
            using (DbDataReader reader = this.ExecuteReader(sql))
            {
                while (reader.Read())
                    intList.Add(DbHelpers.GetDbInt(reader, 0));
            }
            return intList;
        }

        public HeliumLabel GetLabelOnly(int id)
        {
            HeliumLabel heliumLabel = null;
            Dictionary<int, string> countries = this.GetCountries();
            string sql = string.Format("SELECT tblLabels.Label_ID, tblLabels.Country_ID, tblLabels.LabelName, tblLabels.LabelURL, tblLabels.LabelPicturePath, tblLabels.contactinfo, tblLabels.parentlabel, tblLabels.formed, tblLabels.disbanded, tblLabels.Profile FROM tblLabels WHERE (tblLabels.Label_ID IN ({0}))", id);
            using (DbDataReader dbDataReader = this.ExecuteReader(sql))
            {
                while (dbDataReader.Read())
                {
                    heliumLabel = this.GetLabelFromReader(dbDataReader, countries);
                    break;
                }
            }
            return heliumLabel;
        }
    }
}
