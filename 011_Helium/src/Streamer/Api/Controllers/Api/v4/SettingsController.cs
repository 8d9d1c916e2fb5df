/*
 * Returns the settings a client needs at startup as a single object: the available translation
 * keys, theme, thumbnail size, navigation bar option and BPM option. The route does not require
 * authentication.
 */
using System;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v4.Base;
using Streamer.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v4
{
    public class SettingsController : ApiV4ControllerBase
    {
        #region Constructor

        public SettingsController(ISettingsService settingsService, ILanguage language, ILog logger)
        {
            _settingsService = settingsService;
            _language = language;
            _logger = logger;
        }

        #endregion

        #region Fields

        private readonly ISettingsService _settingsService;
        private readonly ILanguage _language;
        private readonly ILog _logger;

        #endregion

        #region Methods
        [Route("startup"), AllowAnonymous]
        public IActionResult Startup()
        {
            try
            {
                var translations = _language.GetTranslations();
                // Replace strips the prefix wherever it occurs, so a stored value of theme-dark is
                // sent as dark. A null setting throws here and ends in the 500 branch.
                var theme = _settingsService.GetTheme().Replace("theme-", "");
                var size = _settingsService.GetThumbnailSize().Replace("thumbnail-size-", "");
                var useSmallNavBar = _settingsService.GetUseSmallNavBar();
                var autoBpm = _settingsService.GetAutoCalculateBpm();

                // Only the translation keys are sent, not their texts; the JSON property names
                // follow this anonymous type.
                var startupSettings = new
                {
                    Translations = translations.Keys,
                    Theme = theme,
                    ThumbnailSize = size,
                    UseSmallNavBar = useSmallNavBar,
                    AutoCalculateBpm = autoBpm
                };
                return Ok(startupSettings);
            }
            catch (Exception exception)
            {
                _logger.Error("Error while getting startup settings.", exception);
                return StatusCode(500);
            }
        }

        #endregion
    }
}
