/*
 * Stores single-value settings through IDataAccessBase. Each setter first checks whether a value
 * already exists. It then passes that flag to the SettingsDataAccessSql builder, which chooses the
 * statement to run. The check and the write are two separate calls.
 */
using System;
using System.Collections.Generic;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.sql;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Models.Interfaces.Data;

namespace Helium.Api.Dal.Core
{
    /// <summary>
    /// Language, theme and thumbnail size in tblTexts; on/off options in tblSettings, stored as
    /// "True"/"False" (a stored "1" also reads as on).
    /// </summary>
    public class SettingsDataAccess : ISettingsDataAccess
    {
        private readonly IDataAccessBase _dataAccessBase;

        public SettingsDataAccess(IDataAccessBase dataAccessBase)
        {
            _dataAccessBase = dataAccessBase;
        }

        public string GetSelectedLanguageKey()
        {
            // With the helper's empty-string default, a missing row and a stored empty value both
            // come back as an empty string.
            return _dataAccessBase.GetSimpleString(SettingsDataAccessSql.SelectedLanguage());
        }

        public void SetSelectedLanguageKey(string languageKey)
        {
            // Passing null as the default lets a missing row be told apart from a stored empty
            // string.
            bool hasLanguage = _dataAccessBase.GetSimpleString(SettingsDataAccessSql.SelectedLanguage(), null) != null;
            _dataAccessBase.ExecuteNonQuery(SettingsDataAccessSql.UpsertLanguage(hasLanguage),
                new List<DatabaseParameter> { new DatabaseParameter("@language", languageKey) });
        }

        public string GetTheme()
        {
            return _dataAccessBase.GetSimpleString(SettingsDataAccessSql.GetTheme());
        }

        public void SetTheme(string theme)
        {
            bool hasTheme = _dataAccessBase.GetSimpleString(SettingsDataAccessSql.GetTheme(), null) != null;
            _dataAccessBase.ExecuteNonQuery(SettingsDataAccessSql.UpsertTheme(hasTheme),
                new List<DatabaseParameter> { new DatabaseParameter("@theme", theme) });
        }

        public string GetThumbnailSize()
        {
            return _dataAccessBase.GetSimpleString(SettingsDataAccessSql.GetThumbnailSize());
        }

        public void SetThumbnailSize(string size)
        {
            bool hasSetting = _dataAccessBase.GetSimpleString(SettingsDataAccessSql.GetThumbnailSize(), null) != null;
            _dataAccessBase.ExecuteNonQuery(SettingsDataAccessSql.UpsertThumbnailSize(hasSetting),
                new List<DatabaseParameter> { new DatabaseParameter("@size", size) });
        }

        public bool GetBoolSetting(string key)
        {
            // The key goes both to the SQL builder and into the @key parameter.
            string value = _dataAccessBase.ExecuteScalarAsString(SettingsDataAccessSql.GetBoolSetting(key),
                new List<DatabaseParameter> { new DatabaseParameter("@key", key) });
            // Accepts "1" or any casing of "True". The values "0" and "false", an empty string and
            // a missing row all read as off.
            return value == "1" || string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        public void SetBoolSetting(string key, bool value)
        {
            bool hasSetting;
            using (var connection = _dataAccessBase.GetConnection())
            using (var reader = _dataAccessBase.ExecuteReader(SettingsDataAccessSql.GetBoolSetting(key),
                       new List<DatabaseParameter> { new DatabaseParameter("@key", key) }, connection))
            {
                // Any returned row counts as existing, whatever value it holds.
                hasSetting = reader.Read();
            }
            _dataAccessBase.ExecuteNonQuery(SettingsDataAccessSql.UpsertBoolSetting(key, hasSetting),
                new List<DatabaseParameter> { new DatabaseParameter("@key", key), new DatabaseParameter("@value", value.ToString()) });
        }
    }
}
