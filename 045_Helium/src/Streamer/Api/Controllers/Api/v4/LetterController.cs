/*
 * Provides index data for browsing: starting letters for albums, artists and labels, collections,
 * ratings, and drill-downs of years, months and days, by date added or by date played. Every
 * action uses an absolute route and passes straight through to the letter service, logging and
 * returning a bare 500 on any exception. The played-date actions first copy the userId query value
 * onto the injected remote-user object and only then call the service. The added-date actions
 * never touch that object.
 */
using System;
using Streamer.Api.Controllers.Api.v4.Base;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Streamer.Api.Controllers.Api.v4
{
    public class LetterController : ApiV4ControllerBase
    {
        /// <summary>
        /// Shared remote-user object; only the three played-date actions write to it.
        /// </summary>
        private readonly IHeliumRemoteUser _heliumRemoteUser;
        private readonly ILetterService _letterService;
        private readonly IImLog _log;

        public LetterController(ILetterService letterService, IImLog log, IHeliumRemoteUser heliumRemoteUser, IStreamerConfiguration config) : base(config)
        {
            _heliumRemoteUser = heliumRemoteUser;
            _letterService = letterService;
            _log = log;
            Category = "Letters";
        }
        
        /// <summary>
        /// Async because the album letter lookup returns a task, while the artist and label lookups
        /// are called synchronously.
        /// </summary>
        [Route("/api/v4/albums/letters")]
        public async Task<IActionResult> GetAlbumLettersApi()
        {
            try
            {
                AddToLog("GetAlbumLettersApi");
                
                var letters = await _letterService.AlbumLetters();
                return Ok(letters);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get album letters", e);
                return StatusCode(500);
            }
        }
        
        [Route("/api/v4/artists/letters")]
        public IActionResult GetArtistLettersApi()
        {
            try
            {
                AddToLog("GetArtistLettersApi");
                
                var letters = _letterService.ArtistLetters();
                return Ok(letters);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get artist letters", e);
                return StatusCode(500);
            }
        }
        
        [Route("/api/v4/albumartists/letters")]
        public IActionResult GetAlbumArtistLettersApi()
        {
            try
            {
                AddToLog("GetAlbumArtistLettersApi");
                
                var letters = _letterService.ArtistLetters();
                return Ok(letters);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get artist letters", e);
                return StatusCode(500);
            }
        }
        
        [Route("/api/v4/labels/letters")]
        public IActionResult GetLabelLettersApi()
        {
            try
            {
                AddToLog("GetLabelLettersApi");
                
                // Backs the plain label letter list; the labels of one letter come from
                // LabelsController's /api/v4/labels/letters/{letter}.
                var letters = _letterService.LabelLetters();
                return Ok(letters);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get label letters", e);
                return StatusCode(500);
            }
        }
        
        [Route("/api/v4/collections")]
        public IActionResult GetCollectionsApi(int userId)
        {
            try
            {
                AddToLog($"GetCollectionsApi: {userId}");
                
                var collections = _letterService.GetCollections();
                return Ok(collections);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get collections", e);
                return StatusCode(500);
            }
        }
        
        [Route("/api/v4/ratings")]
        public IActionResult GetRatingsApi(int userId)
        {
            try
            {
                AddToLog($"GetRatingsApi: {userId}");

                var ratings = _letterService.GetRatings();
                return Ok(ratings);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get collections", e);
                return StatusCode(500);
            }
        }
        
        /// <summary>
        /// Added-date lookups take no user, so this action and the two below leave the remote-user
        /// object as it is.
        /// </summary>
        [Route("/api/v4/years/added")]
        public async Task<IActionResult> GetAddedYearsApi()
        {
            try
            {
                AddToLog("GetAddedYearsApi");
                
                var years = await _letterService.AddedYears();
                return Ok(years);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get added years", e);
                return StatusCode(500);
            }
        }
        
        /// <summary>
        /// Shares its name with the parameterless years action and differs only by route; for
        /// /api/v4/years/added/months/2020, the service is asked for the months of 2020.
        /// </summary>
        [Route("/api/v4/years/added/months/{year}")]
        public async Task<IActionResult> GetAddedYearsApi(int year)
        {
            try
            {
                AddToLog($"GetAddedYearsApi: {year}");
                
                var months = await _letterService.AddedYearsMonths(year);
                return Ok(months);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get added years", e);
                return StatusCode(500);
            }
        }
        
        /// <summary>
        /// For /api/v4/years/added/day/2020/5, year 2020 and month 5 are passed in that order to
        /// AddedYearsMonthsDays.
        /// </summary>
        [Route("/api/v4/years/added/day/{year}/{month}")]
        public async Task<IActionResult> GetAddedDaysApi(int year, int month)
        {
            try
            {
                AddToLog($"GetAddedDaysApi: {year}, {month}");
                
                var days = await _letterService.AddedYearsMonthsDays(year, month);
                return Ok(days);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get added days", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// userId has no route segment, so it binds from the query, for example
        /// /api/v4/years/played?userId=3. When the parameter is absent, it binds as 0.
        /// </summary>
        [Route("/api/v4/years/played")]
        public async Task<IActionResult> GetPlayedYearsApi(int userId)
        {
            try
            {
                AddToLog($"GetPlayedYearsApi: {userId}");
                // Assigned before the service call and never reset afterwards, so the value stays
                // on the injected remote-user object after the action returns.
                _heliumRemoteUser.UserId = userId;
                
                
                var years = await _letterService.PlayedYears();
                return Ok(years);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get played years", e);
                return StatusCode(500);
            }
        }
        
        /// <summary>
        /// Same action name as the parameterless played-years route; year comes from the path and
        /// userId from the query string.
        /// </summary>
        [Route("/api/v4/years/played/months/{year}")]
        public async Task<IActionResult> GetPlayedYearsApi(int year, int userId)
        {
            try
            {
                AddToLog($"GetPlayedYearsApi: {year}, {userId}");
                _heliumRemoteUser.UserId = userId;
                
                var months = await _letterService.PlayedYearsMonths(year);
                return Ok(months);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get played years", e);
                return StatusCode(500);
            }
        }
        
        /// <summary>
        /// For /api/v4/years/played/day/2021/3?userId=2, the remote user is set to 2, and then 2021
        /// and 3 are passed to the service.
        /// </summary>
        [Route("/api/v4/years/played/day/{year}/{month}")]
        public async Task<IActionResult> GetPlayedDaysApi(int year, int month, int userId)
        {
            try
            {
                AddToLog($"GetPlayedDaysApi: {year}, {month}, {userId}");
                _heliumRemoteUser.UserId = userId;
                
                var days = await _letterService.PlayedYearsMonthsDays(year, month);
                return Ok(days);
            }
            catch (Exception e)
            {
                _log.Error("Unable to get played days", e);
                return StatusCode(500);
            }
        }
    }
}
