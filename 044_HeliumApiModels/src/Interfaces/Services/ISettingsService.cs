/*
 * Declares settings access: view models for library, general and advanced settings, a single save
 * through GeneralSettingsRequest, and typed getters for theme, thumbnail size, navigation bar and
 * the auto-calculate and auto-download switches.
 */
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

public interface ISettingsService
{
    LibraryViewModel GetLibraryViewModel();
    SettingsAdvancedViewModel GetSettingsAdvanced();
    GeneralSettingsViewModel GetSettingsGeneral();
    string GetTheme();
    void SaveSettings(GeneralSettingsRequest settings);
    string GetThumbnailSize();
    bool GetUseSmallNavBar();
    bool GetAutoCalculateBpm();
    bool GetAutoCalculateTemperature();
    bool GetAutoCalculateKey();
    bool GetAutoDownloadArtistInfo();
    bool GetAutoDownloadLyrics();
    List<ThemeDto> GetAllThemeDtos();
    ThemeDto GetSelectedThemeDto();
}
