/*
 * Exposes database maintenance endpoints: an anonymous connection test that also reports licence
 * state and theme, database info, search, adding, updating and deleting library root paths,
 * resetting the database, and a premium-only list of years. Test differs from the rest because,
 * whatever fails, it answers 200 with a status view model whose IsConnected is false and whose
 * ErrorMessage explains the failure, so clients must read the body rather than the status code.
 * The other actions log failures and return a bare 500. AddRootPath stores the path first, then
 * marks the add-to-database service as scanning and scans that path before replying.
 */
using System;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v2.Base;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Exceptions;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types.Progress;
using Helium.Api.Models.ViewModels;
using Helium.Api.Models.Constants;

namespace Streamer.Api.Controllers.Api.v2
{
    public class DbController : ApiV2ControllerBase
    {
        private readonly IGeneralDataAccess _generalDataAccess;
        private readonly IImLicenseManager _imLicenseManager;
        private readonly ISettingsService _settingsService;
        private readonly IGenericDataService _genericDataService;
        private readonly IDatabaseService _databaseService;
        private readonly IAddToDatabaseService _addToDatabaseService;
        private readonly IPremiumVersionValidator _premiumVersionValidator;
        private readonly IImLog _log;

        public DbController(
            IGeneralDataAccess generalDataAccess,
            IImLicenseManager imLicenseManager,
            ISettingsService settingsService,
            IGenericDataService genericDataService,
            IDatabaseService databaseService,
            IAddToDatabaseService addToDatabaseService,
            IPremiumVersionValidator premiumVersionValidator,
            IImLog log)
        {
            _generalDataAccess = generalDataAccess;
            _imLicenseManager = imLicenseManager;
            _settingsService = settingsService;
            _genericDataService = genericDataService;
            _databaseService = databaseService;
            _addToDatabaseService = addToDatabaseService;
            _premiumVersionValidator = premiumVersionValidator;
            _log = log;
        }

        /// <summary>
        /// AllowAnonymous lets this run without authentication.
        /// </summary>
        [Route("test")]
        [AllowAnonymous]
        public IActionResult Test()
        {
            try
            {
                var isConnected = _generalDataAccess.TestConnection();

                // Dark is the fallback; GetTheme is consulted only after the connection test
                // succeeds.
                var theme = Theme.DarkThemeKey;

                if (isConnected)
                {
                    theme = _settingsService.GetTheme();
                }

                // UseLightTheme is true only when the stored key equals the light key; any other
                // value, the dark fallback included, gives false.
                var dbStatusViewModel = new DbStatusViewModel
                {
                    IsConnected = isConnected,
                    IsPremium = _imLicenseManager.IsLicensed,
                    UseLightTheme = theme == Theme.LightThemeKey
                };

                return Ok(dbStatusViewModel);
            }
            catch (HeliumDbInvalidVersionException ex)
            {
                // Catch clauses are tried in order, so a version mismatch is reported with its
                // expected and actual versions before the general database-error clause is
                // reached.
                _log.Error("TestConnection failed (invalid database version).", ex);

                // The error view models set only IsConnected and ErrorMessage; IsPremium and
                // UseLightTheme keep their defaults.
                var dbStatusViewModel = new DbStatusViewModel
                {
                    IsConnected = false,
                    ErrorMessage = "Incorrect database version. Expected " + ex.ExpectedVersion + ". Got " + ex.ActualVersion + "."
                };

                return Ok(dbStatusViewModel);
            }
            catch (HeliumDbException ex)
            {
                // Collects inner messages up to three levels deep, joined by " - ": with inner
                // message "A", its inner "B" and nothing deeper, message becomes "A - B"; with no
                // inner exception it stays empty.
                var message = string.Empty;

                if (ex.InnerException != null)
                {
                    message = ex.InnerException.Message;
                }

                // Each ?. chain is false as soon as any level above is missing, so the plain
                // property chains inside the if bodies are read only when every level exists.
                if (ex.InnerException?.InnerException != null)
                {
                    message += " - " + ex.InnerException.InnerException.Message;
                }

                if (ex.InnerException?.InnerException?.InnerException != null)
                {
                    message += " - " + ex.InnerException.InnerException.InnerException.Message;
                }

                _log.Error($"TestConnection failed. ErrorType: {ex.ErrorType}", ex);

                // With no inner exceptions the text ends in "Inner message: " followed by nothing.
                var dbStatusViewModel = new DbStatusViewModel
                {
                    IsConnected = false,
                    ErrorMessage = $"Unable to connect to database. Error type: {ex.ErrorType}. Error code: {ex.ErrorCode}. {ex.Message} - Inner message: {message}"
                };

                return Ok(dbStatusViewModel);
            }
            catch (Exception ex)
            {
                // Any other exception lands here, and its raw message is sent to the client.
                _log.Error("TestConnection failed.", ex);

                var dbStatusViewModel = new DbStatusViewModel
                {
                    IsConnected = false,
                    ErrorMessage = ex.Message
                };

                return Ok(dbStatusViewModel);
            }
        }

        /// <summary>
        /// Unlike Test, a failure here gives a 500 rather than a status body.
        /// </summary>
        [Route("info")]
        public IActionResult Info()
        {
            try
            {
                var dbInfo = _generalDataAccess.GetDbInfo();

                return Ok(dbInfo);
            }
            catch (Exception ex)
            {
                _log.Error("Could not get db info.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("search")]
        public async Task<IActionResult> Search(SearchFilter searchFilter)
        {
            try
            {
                var searchResultViewModel = await _genericDataService.GetSearchResult(searchFilter);

                return Ok(searchResultViewModel);
            }
            catch (Exception ex)
            {
                _log.Error($"Could not perform search. Search text: {searchFilter.SearchText}. PageSize: {searchFilter.PageSize}. StartIndex: {searchFilter.StartIndex}.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("rootpath/add")]
        [HttpPost]
        public async Task<IActionResult> AddRootPath([FromBody]RootPath rootPath)
        {
            try
            {
                // The path is stored before scanning, so if the scan throws, the stored path
                // remains while the client gets a 500 instead of the id.
                var rootPathId = await _addToDatabaseService.AddRootPath(rootPath);

                _addToDatabaseService.IsScanning = true;

                // Only the newly added path is scanned.
                var pathsToScan = new [] { rootPath.Path };

                // The second argument is its type's default value, and the Progress has no
                // handler, so progress reports go nowhere; the response waits until the scan
                // finishes.
                await _addToDatabaseService.ScanAndAddFiles(pathsToScan, default, new Progress<UpdateDbProgress>());

                return Ok(rootPathId);
            }
            catch (Exception ex)
            {
                _log.Error($"Could not add root path: '{rootPath.Path}'. AutoSync: {rootPath.AutoSync}. Id: {rootPath.Id}.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("rootpath/update")]
        [HttpPost]
        public IActionResult UpdateRootPath([FromBody]RootPath rootPath)
        {
            try
            {
                _databaseService.UpdateRootPath(rootPath);

                return Ok();
            }
            catch (Exception ex)
            {
                _log.Error($"Could not update root path: '{rootPath.Path}'. AutoSync: {rootPath.AutoSync}. Id: {rootPath.Id}.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// [FromBody] int expects the body to be a bare JSON number such as 7, not an object.
        /// </summary>
        [Route("rootpath/delete")]
        [HttpPost]
        public async Task<IActionResult> DeleteRootPath([FromBody]int folderId)
        {
            try
            {
                await _databaseService.DeleteRootPathAsync(folderId);

                return Ok();
            }
            catch (Exception ex)
            {
                _log.Error($"Could not delete root path with folder id: {folderId}.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("reset")]
        [HttpPost]
        public IActionResult Reset()
        {
            try
            {
                _databaseService.CleanDatabase();

                return Ok();
            }
            catch (Exception ex)
            {
                _log.Error("Could not clean database.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("years")]
        public IActionResult Years()
        {
            try
            {
                // Runs before the query; when the validator throws, the generic catch answers 500
                // just as it does for a database failure, so clients cannot tell the two apart by
                // status.
                _premiumVersionValidator.ThrowIfNotPremium();

                var years = _databaseService.GetYears();

                return Ok(years);
            }
            catch (Exception ex)
            {
                _log.Error("Could not load years.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }
    }
}
