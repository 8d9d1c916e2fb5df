/*
 * Serves the settings endpoints under api/v5/settings and reads or writes everything through
 * ISettingsService. The startup route also pulls translations from ILanguage. Each action body
 * runs as a lambda inside the base class's ExecuteAction. Reads return the service's result
 * directly, while the save route hands the request model to the service and answers with 202
 * Accepted.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Common.Controllers.v5.Base;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Helium.Api.Common.Controllers.v5;

[Route("api/v5/settings")]
public class SettingsController : ApiV5ControllerBase
{
    private readonly ISettingsService _settingsService;
    private readonly ILanguage _language;

    public SettingsController(ISettingsService settingsService, ILanguage language, IImLog logger) : base(logger)
    {
        _settingsService = settingsService;
        _language = language;
    }

       [Route("library")]
    public IActionResult GetLibrary()
    {
        return ExecuteAction(() => Ok(this._settingsService.GetLibraryViewModel()));
    }

    /// <summary>
    /// AllowAnonymous lets this route answer before the caller is signed in. It bundles the
    /// translation keys with the display and auto-calculate flags in one response.
    /// </summary>
    [Route("startup")][AllowAnonymous]
    public IActionResult Startup()
    {
        return ExecuteAction(() =>
        {
            // Only the Keys of the translations go into the response, under the property name t,
            // and not their values.
            var t = this._language.GetTranslations();
            // Replace removes every occurrence of the prefix, not only a leading one. For example,
            // "theme-dark" becomes "dark".
            var theme = _settingsService.GetTheme().Replace("theme-", "");
            // The same stripping applies here: "thumbnail-size-small" becomes "small".
            var thumb = this._settingsService.GetThumbnailSize().Replace("thumbnail-size-", "");
            var useSmallNavBar = this._settingsService.GetUseSmallNavBar();
            var autoCalculateBpm = _settingsService.GetAutoCalculateBpm();
            var autoCalculateTemperature = _settingsService.GetAutoCalculateTemperature();
            var autoCalculateKey = _settingsService.GetAutoCalculateKey();
            // theme2 is sent as the service returns it, next to the stripped theme string, so the
            // response carries both forms.
            var theme2 = _settingsService.GetSelectedThemeDto();
            return Ok(new
                { t = t.Keys, theme, thumb, useSmallNavBar, autoCalculateBpm, autoCalculateTemperature
                    , autoCalculateKey, theme2 });
        });
    }

    [HttpGet][Route("advanced")]
    public IActionResult GetAdvanced() => ExecuteAction(() => Ok(_settingsService.GetSettingsAdvanced()));

    [HttpGet][Route("general")]
    public IActionResult GetGeneral() => ExecuteAction(() => Ok(_settingsService.GetSettingsGeneral()));

    [HttpPost][Route("general")]
    public IActionResult SaveGeneral([FromBody] GeneralSettingsRequest generalSettingsRequest)
    {
        return ExecuteAction(() =>
        {
            // Nothing from the save is returned. The client gets an empty 202 once SaveSettings
            // returns.
            _settingsService.SaveSettings(generalSettingsRequest);
            return Accepted();
        });
    }
}
