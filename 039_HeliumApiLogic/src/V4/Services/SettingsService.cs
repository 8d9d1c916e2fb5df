/*
 * Reads and writes the app's user settings and builds the view models for the library, advanced
 * and general settings screens. Stored values come from the settings data access, and the theme
 * and thumbnail size fall back to defaults when nothing is stored. Option lists get their display
 * names from the language service. Available languages come from lang.*.json files in the app data
 * folder. SaveSettings writes a general settings request back value by value and then reloads
 * translations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;
using Helium.Api.Models.ViewModels.Partials;
using Helium.Api.Utils.Helpers;
using Helium.Dal.Core.Abstractions.Interfaces;
using Newtonsoft.Json;
using static Helium.Api.Models.Constants.Theme;
using static System.IO.Directory;
using static Helium.Api.Models.Constants.ThumbnailSize;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.Api.Logic.V4.Services
{
    public class SettingsService : ISettingsService
    {
        private IConnectionData connectionData;
        private IGeneralDataAccess generalDataAccess;
        /// <summary>
        /// Store for the general settings read and written here; boolean flags are addressed by
        /// plain string keys, which must match between the getters and SaveSettings.
        /// </summary>
        private ISettingsDataAccess settingsRepository;
        private IStreamerVersionHelper streamerVersionHelper;
        private IExceptionLess exceptionLess;
        private ILanguage language;

        public SettingsService(IConnectionData connectionData, IGeneralDataAccess generalDataAccess,
            ISettingsDataAccess settingsRepository, IStreamerVersionHelper streamerVersionHelper,
            IExceptionLess exceptionLess, ILanguage language)
        {
            this.connectionData = connectionData;
            this.generalDataAccess = generalDataAccess;
            this.settingsRepository = settingsRepository;
            this.streamerVersionHelper = streamerVersionHelper;
            this.exceptionLess = exceptionLess;
            this.language = language;
        }

        public LibraryViewModel GetLibraryViewModel()
        {
            // Only the root paths are filled; no other LibraryViewModel member is set here.
            return new LibraryViewModel
            {
                RootPaths = this.generalDataAccess.GetRootPaths()
            };
        }

        public SettingsAdvancedViewModel GetSettingsAdvanced()
        {
            return new SettingsAdvancedViewModel
            {
                DatabaseConnection = new DatabaseConnection
                {
                    Server = this.connectionData.Server,
                    DatabaseName = DatabaseHelper.IsFileBasedDatabase(this.connectionData.DatabaseType)
                        ? this.connectionData.Filename
                        : this.connectionData.Database,
                    Type = this.connectionData.DatabaseType.ToString()
                },
                StreamerVersion = new StreamerVersion
                {
                    ProductName = KeyMaster.Application.Name,
                    Version = this.streamerVersionHelper.VersionString
                }
            };
        }

        public GeneralSettingsViewModel GetSettingsGeneral()
        {
            // This local holds the stored language key string and shadows the language field; the
            // field (the translation service) is reached through this.language below.
            var language = this.settingsRepository.GetSelectedLanguageKey();
            var theme = this.GetTheme();
            var thumbnailSize = this.GetThumbnailSize();
            var useSmallNavBar = this.GetUseSmallNavBar();
            var autoCalculateBpm = this.GetAutoCalculateBpm();
            // Directory.GetFiles searches only the top level of the app data folder, matching
            // names such as lang.en.json, and guarantees no order, so Languages follows whatever
            // order the file system returns.
            var translations = GetFiles(FileSystemHelper.GetAppDataFolder(), "lang.*.json");
            // Selected is set by exact string comparison, so a stored theme or thumbnail key that
            // matches no constant leaves every option in that list unselected.
            var settingsView = new GeneralSettingsViewModel
            {
                Languages = new List<OptionItem>(),
                Themes = new List<OptionItem>
                {
                    new OptionItem
                    {
                        DisplayName = this.language.Translate("themeLight"),
                        Key = LightThemeKey,
                        Selected = theme == LightThemeKey
                    },
                    new OptionItem
                    {
                        DisplayName = this.language.Translate("themeDark"),
                        Key = DarkThemeKey,
                        Selected = theme == DarkThemeKey
                    }
                },
                ThumbnailSizes = new List<OptionItem>
                {
                    new OptionItem
                    {
                        DisplayName = this.language.Translate("thumbSizeSmall"),
                        Key = SmallThumbnailSizeKey,
                        Selected = thumbnailSize == SmallThumbnailSizeKey
                    },
                    new OptionItem
                    {
                        DisplayName = this.language.Translate("thumbSizeMedium"),
                        Key = MediumThumbnailSizeKey,
                        Selected = thumbnailSize == MediumThumbnailSizeKey
                    },
                    new OptionItem
                    {
                        DisplayName = this.language.Translate("thumbSizeLarge"),
                        Key = LargeThumbnailSizeKey,
                        Selected = thumbnailSize == LargeThumbnailSizeKey
                    }
                },
                UseSmallNavBar = useSmallNavBar,
                AutoCalculateBpm = autoCalculateBpm
            };

            // Each translation file is read and parsed on its own.
            foreach (string translation in translations)
            {
                // A file that cannot be read or parsed, or whose content deserializes to null,
                // throws and is skipped by the empty catch, so one bad file drops only its own
                // entry.
                try
                {
                    TranslationsViewModel translationsViewModel =
                        JsonConvert.DeserializeObject<TranslationsViewModel>(File.ReadAllText(translation));
                    settingsView.Languages.Add(new OptionItem
                    {
                        DisplayName = translationsViewModel.LanguageDisplayName,
                        Key = translationsViewModel.LanguageKey,
                        Selected = translationsViewModel.LanguageKey == language
                    });
                }
                catch (Exception)
                {
                }
            }

            // Fallback when the stored key matched no file, e.g. stored "xx" with files for "en"
            // and "de": "en" gets selected. With no language files, All is true on the empty list,
            // FirstOrDefault gives null and nothing is selected.
            if (settingsView.Languages.All(l => !l.Selected))
            {
                OptionItem englishLanguage = settingsView.Languages.FirstOrDefault(l => l.Key == "en");
                if (englishLanguage != null)
                {
                    englishLanguage.Selected = true;
                }
            }


            return settingsView;
        }

        /// <summary>
        /// Only a null or empty stored value becomes DarkThemeKey; any other string, known or not,
        /// is returned unchanged.
        /// </summary>
        public string GetTheme()
        {
            var theme = this.settingsRepository.GetTheme();
            if (string.IsNullOrEmpty(theme))
            {
                theme = DarkThemeKey;
            }

            return theme;
        }

        /// <summary>
        /// A null or empty stored size becomes SmallThumbnailSizeKey; other values pass through
        /// unchanged.
        /// </summary>
        public string GetThumbnailSize()
        {
            var thumbnailSize = this.settingsRepository.GetThumbnailSize();
            if (string.IsNullOrEmpty(thumbnailSize))
            {
                thumbnailSize = SmallThumbnailSizeKey;
            }

            return thumbnailSize;
        }

        /// <summary>
        /// Each boolean getter is a thin lookup by key; what an absent key yields is decided by
        /// GetBoolSetting.
        /// </summary>
        public bool GetUseSmallNavBar()
        {
            return this.settingsRepository.GetBoolSetting("USE_SMALL_NAV_BAR");
        }

        public bool GetAutoCalculateBpm()
        {
            return this.settingsRepository.GetBoolSetting("AUTO_CALCULATE_BPM");
        }

        /// <summary>
        /// SaveSettings writes only USE_SMALL_NAV_BAR and AUTO_CALCULATE_BPM; this flag and the
        /// three below are read here but not set by this class.
        /// </summary>
        public bool GetAutoCalculateTemperature()
        {
            return this.settingsRepository.GetBoolSetting("AUTO_CALCULATE_TEMPERATURE");
        }

        public bool GetAutoCalculateKey()
        {
            return this.settingsRepository.GetBoolSetting("AUTO_CALCULATE_KEY");
        }

        public bool GetAutoDownloadArtistInfo()
        {
            return this.settingsRepository.GetBoolSetting("AUTO_DOWNLOAD_ARTIST_INFO");
        }

        public bool GetAutoDownloadLyrics()
        {
            return this.settingsRepository.GetBoolSetting("AUTO_DOWNLOAD_LYRICS");
        }

        /// <summary>
        /// The themes offered in GetSettingsGeneral (light and dark), with the ThemeDto colours.
        /// </summary>
        public List<ThemeDto> GetAllThemeDtos()
        {
            // Only the light entry sets IsLight; the dark entry leaves it at its default.
            return new List<ThemeDto>
            {
                new ThemeDto { Key = LightThemeKey, Title = this.language.Translate("themeLight"), IsLight = true },
                new ThemeDto { Key = DarkThemeKey, Title = this.language.Translate("themeDark") }
            };
        }

        /// <summary>
        /// The stored theme; an unknown key gives the dark theme, as GetTheme does for an empty one.
        /// </summary>
        public ThemeDto GetSelectedThemeDto()
        {
            var theme = this.GetTheme();
            List<ThemeDto> themes = this.GetAllThemeDtos();

            // First cannot throw, because GetAllThemeDtos always includes a DarkThemeKey entry.
            return themes.FirstOrDefault(t => t.Key == theme) ?? themes.First(t => t.Key == DarkThemeKey);
        }

        /// <summary>
        /// settings and its SelectedLanguage, SelectedTheme and SelectedThumbnailSize must be
        /// non-null; the writes run one by one, so a null later option throws after the earlier
        /// values are already stored.
        /// </summary>
        public void SaveSettings(GeneralSettingsRequest settings)
        {
            this.settingsRepository.SetSelectedLanguageKey(settings.SelectedLanguage.Key);
            this.settingsRepository.SetTheme(settings.SelectedTheme.Key);
            this.settingsRepository.SetThumbnailSize(settings.SelectedThumbnailSize.Key);
            this.settingsRepository.SetBoolSetting("USE_SMALL_NAV_BAR", settings.UseSmallNavBar);
            this.settingsRepository.SetBoolSetting("AUTO_CALCULATE_BPM", settings.AutoCalculateBpm);
            // Runs only after all five values are stored, so the reload happens after the new
            // language key is saved.
            this.language.ReadTranslations();
            // Recorded last, so a feature-usage event is logged only when every write and the
            // reload completed without throwing.
            this.exceptionLess.CreateFeatureUsage("Save settings", new[] {"Settings"});
        }
    }
}
