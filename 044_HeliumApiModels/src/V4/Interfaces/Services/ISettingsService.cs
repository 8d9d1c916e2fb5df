/*
 * Declares settings reads as view models or single values, and saving of general settings from one
 * GeneralSettingsRequest.
 */
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Models.V4.Interfaces.Services;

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
}
