/*
 * Gets and sets the language key, theme and thumbnail size, plus boolean values looked up by
 * string key.
 */
namespace Helium.Api.Models.Interfaces.Data;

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
