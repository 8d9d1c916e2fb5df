/*
 * Declares reads and writes of stored settings: the language key, the theme, the thumbnail size as
 * a string, and boolean settings by key.
 */
namespace Helium.Api.Models.V4.Interfaces.Data;

public interface ISettingsDataAccess
{
    string GetSelectedLanguageKey();

    void SetSelectedLanguageKey(string languageKey);

    string GetTheme();

    void SetTheme(string theme);

    string GetThumbnailSize();

    void SetThumbnailSize(string size);

    bool GetBoolSetting(string key);

    void SetBoolSetting(string key, bool value);
}
