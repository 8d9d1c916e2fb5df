/*
 * Serves the settings screens. Read actions return service view models with 200. SaveGeneral
 * writes the general settings, records a feature-usage event and answers 202. No action catches
 * exceptions, so failures fall through to the framework's error handling instead of a logged 500.
 */
using Streamer.Api.Controllers.Api.v2.Base;
using Helium.Api.Models.Constants;
using Helium.Api.Models.Entities.Request;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v2
{
    public class SettingsController : ApiV2ControllerBase
    {
        private readonly ISettingsService _settingsService;
        private readonly ILanguage _language;
        private readonly IExceptionLess _exceptionLess;

        public SettingsController(ISettingsService settingsService, ILanguage language, IExceptionLess exceptionLess)
        {
            _settingsService = settingsService;
            _language = language;
            _exceptionLess = exceptionLess;
        }

        /// <summary>
        /// GetStartup is open to unauthenticated callers. It sends only the translation keys, not
        /// their texts, and the thumbnail size. It also sends a LightTheme flag that is true only
        /// when the stored theme equals Theme.LightThemeKey; any other value gives false.
        /// </summary>
        [Route("startup")]
        [AllowAnonymous]
        public IActionResult GetStartup()
        {
            var translations = _language.GetTranslations();
            var theme = _settingsService.GetTheme();
            var thumbnailSize = _settingsService.GetThumbnailSize();

            return Ok(
                new
                {
                    Translations = translations.Keys,
                    LightTheme = theme == Theme.LightThemeKey,
                    ThumbnailSize = thumbnailSize
                });
        }

        [Route("library")]
        public IActionResult GetLibrary()
        {
            var result = _settingsService.GetLibraryViewModel();
            return Ok(result);
        }

        [Route("advanced")]
        public IActionResult GetAdvanced()
        {
            var result = _settingsService.GetSettingsAdvanced();
            return Ok(result);
        }

        [Route("general")]
        public IActionResult GetGeneral()
        {
            var result = _settingsService.GetSettingsGeneral();
            return Ok(result);
        }

        [Route("general")]
        [HttpPost]
        public IActionResult SaveGeneral([FromBody] GeneralSettingsRequest generalSettingsRequest)
        {
            // Saving happens first, so usage is recorded only for saves that did not throw.
            _settingsService.SaveSettings(generalSettingsRequest);
            _exceptionLess.CreateFeatureUsage("Save settings", "Settings");

            return Accepted();
        }
    }
}
