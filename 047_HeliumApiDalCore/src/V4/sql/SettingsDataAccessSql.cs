/*
 * Builds SQL for settings. Language, theme and thumbnail size are stored in tblTexts under fixed
 * TextKey values, and the other settings are stored in tblSettings, keyed by the @key parameter.
 * The Upsert methods only choose text: the caller passes whether the setting already exists, which
 * can be learned from the matching read query, and receives either an UPDATE or an INSERT.
 */
namespace Helium.Api.Dal.Core.V4.sql;

public static class SettingsDataAccessSql
{
    public static string SelectedLanguage()
    {
        return "SELECT value FROM tblTexts WHERE TextKey = 'SETTING_LANGUAGE'";
    }

    public static string UpsertLanguage(bool hasLanguage)
    {
        // Both branches bind @language, so one parameter set works whichever statement is
        // returned.
        return hasLanguage ? UpdateLanguage() : InsertLanguage();
    }

    public static string GetTheme()
    {
        return "SELECT value FROM tblTexts WHERE TextKey = 'SETTING_THEME'";
    }

    public static string UpsertTheme(bool hasTheme)
    {
        return hasTheme ? UpdateTheme() : InsertTheme();
    }

    public static string GetThumbnailSize()
    {
        return "SELECT value FROM tblTexts WHERE TextKey = 'SETTING_THUMBNAIL_SIZE'";
    }

    public static string UpsertThumbnailSize(bool hasSetting)
    {
        return hasSetting ? UpdateThumbnailSize() : InsertThumbnailSize();
    }

    public static string GetBoolSetting(string key)
    {
        // The setting name is matched through the @key parameter, which the caller must bind
        // alongside the query.
        return "SELECT value FROM tblSettings WHERE setting_key = @key";
    }

    public static string UpsertBoolSetting(string key, bool hasSetting)
    {
        // Both branches bind @key and @value. The UPDATE matches on setting_key, so it changes
        // every row that has that key.
        return hasSetting ? UpdateBoolSetting(key) : InsertBoolSetting(key);
    }

    private static string UpdateLanguage()
    {
        return "UPDATE tblTexts SET value=@language WHERE TextKey = 'SETTING_LANGUAGE'";
    }

    private static string InsertLanguage()
    {
        return "INSERT INTO tblTexts (TextKey, value) VALUES('SETTING_LANGUAGE', @language)";
    }

    private static string UpdateTheme()
    {
        return "UPDATE tblTexts SET value=@theme WHERE TextKey = 'SETTING_THEME'";
    }

    private static string InsertTheme()
    {
        return "INSERT INTO tblTexts (TextKey, value) VALUES('SETTING_THEME', @theme)";
    }

    private static string UpdateThumbnailSize()
    {
        return "UPDATE tblTexts SET value=@size WHERE TextKey = 'SETTING_THUMBNAIL_SIZE'";
    }

    private static string InsertThumbnailSize()
    {
        return "INSERT INTO tblTexts (TextKey, value) VALUES('SETTING_THUMBNAIL_SIZE', @size)";
    }

    private static string UpdateBoolSetting(string key)
    {
        return "UPDATE tblSettings SET value=@value WHERE setting_key = @key";
    }

    private static string InsertBoolSetting(string key)
    {
        return "INSERT INTO tblSettings (setting_key, value) VALUES(@key, @value)";
    }
}
