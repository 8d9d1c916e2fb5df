/*
 * Returns, in one anonymous call, the settings a client needs at startup: the names of the
 * available translations, the theme, the thumbnail size, and the navbar and BPM flags. Any
 * failure, including a null setting string reaching Replace, is logged and answered with a bare
 * 500.
 */
using System;
using Streamer.Api.Controllers.Api.v4.Base;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Streamer.Api.Controllers.Api.v4
{
    public class SettingsController : ApiV4ControllerBase
    {
        private readonly ISettingsService _settingsService;
        private readonly ILanguage _language;
        private readonly IImLog _logger;

        public SettingsController(ISettingsService settingsService, ILanguage language, IImLog logger, IStreamerConfiguration config) : base(config)
        {
            _settingsService = settingsService;
            _language = language;
            _logger = logger;
            Category = "Settings";
        }
        
        [Route("startup")]
        [AllowAnonymous]
        public IActionResult Startup()
        {
            try
            {
                AddToLog("Startup");
                
                var translations = _language.GetTranslations();
                // Strips the stored prefix so the client receives the bare name; for example,
                // theme-dark becomes dark. Replace removes the prefix wherever it occurs in the
                // string, not only at the start.
                var theme = _settingsService.GetTheme().Replace("theme-", "");
                // Same stripping for the thumbnail size, so thumbnail-size-large is sent as large.
                var thumbnailSize = _settingsService.GetThumbnailSize().Replace("thumbnail-size-", "");
                var useSmallNavBar = _settingsService.GetUseSmallNavBar();
                var autoCalculateBpm = _settingsService.GetAutoCalculateBpm();

                var data = new
                {
                    translations = translations.Keys,
                    theme,
                    thumbnailSize,
                    useSmallNavBar,
                    autoCalculateBpm
                };
                return Ok(data);
            }
            catch (Exception e)
            {
                _logger.Error("Error while getting startup settings.", e);
                return StatusCode(500);
            }
        }
    }
}
