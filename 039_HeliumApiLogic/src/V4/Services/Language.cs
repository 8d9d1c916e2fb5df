using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;
using Helium.Api.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Helium.Api.Logic.V4.Services
{
    /// <summary>
    /// Serves translations for the chosen language, with English filling any missing keys and
    /// stored texts added last.
    /// </summary>
    public class Language : ILanguage
    {
        public Language(ISettingsDataAccess settingsDataAccess, IGeneralDataAccess generalDataAccess)
        {
            _settingsDataAccess = settingsDataAccess;
            _generalDataAccess = generalDataAccess;
        }

        /// <summary>
        /// The translations.
        /// </summary>
        private IDictionary<string, string> Keys { get; set; }


        public TranslationsViewModel GetTranslations()
        {
            // The English file must exist; it is read outside the try, so a missing file throws.
            string defaultLanguagePath = Path.Combine(FileSystemHelper.GetAppDataFolder(), "lang.en.json");
            string defaultLanguageJsonData = File.ReadAllText(defaultLanguagePath); //Localization file for English, default language.

            var targetLanguageFile = string.Empty;
            // Any failure to get the language key or read its file falls back to English.
            try
            {
                string languageKey = _settingsDataAccess.GetSelectedLanguageKey();
                string selectedLanguagePath = Path.Combine(FileSystemHelper.GetAppDataFolder(), "lang." + languageKey + ".json");
                targetLanguageFile = File.ReadAllText(selectedLanguagePath);
            }
            catch (Exception)
            {
                targetLanguageFile = defaultLanguageJsonData;
            }

            //Get the target Language file translations
            TranslationsViewModel targetLanguageFileData = JsonConvert.DeserializeObject<TranslationsViewModel>(targetLanguageFile);

            // Comparing file contents skips the merge when English itself was loaded, including
            // the fallback case.
            if (targetLanguageFile != defaultLanguageJsonData)
            {
                //If the default language file (en) has more translations than the target language file, add the missing translations to the target language file translations list.
                TranslationsViewModel defaultLanguageFileData = JsonConvert.DeserializeObject<TranslationsViewModel>(defaultLanguageJsonData);

                foreach (KeyValuePair<string, string> item in defaultLanguageFileData.Keys)
                {
                    if (!targetLanguageFileData.Keys.ContainsKey(item.Key))
                    {
                        ((ICollection<KeyValuePair<string, string>>)targetLanguageFileData.Keys).Add(new KeyValuePair<string, string>(item.Key, item.Value));
                    }
                }
            }

            // Stored texts are set, not added, so a key already present in the translations is
            // replaced by the stored text.
            IDictionary<string, string> extraTexts = _generalDataAccess.GetTexts();

            foreach (KeyValuePair<string, string> text in extraTexts)
            {
                targetLanguageFileData.Keys[text.Key] = text.Value;
            }

            return targetLanguageFileData;
        }

        public string Translate(string key)
        {
            // Translations load lazily on first use, and reload whenever the cached set is empty.
            if (Keys == null || Keys.Count == 0)
            {
                ReadTranslations();
                Console.WriteLine("Reading translations.");
            }

            // Unknown keys come back prefixed with "zz_" instead of throwing.
            if (!Keys.TryGetValue(key, out var value))
            {
                return $"zz_{key}";
            }

            return value;
        }

        /// <summary> Read translations from translatable strings file </summary>
        public void ReadTranslations()
        {
            TranslationsViewModel translations = GetTranslations();
            Keys = translations.Keys;
        }

        private ISettingsDataAccess _settingsDataAccess;
        private IGeneralDataAccess _generalDataAccess;
    }
}
