/*
 * Answers the browse-by index queries: first letters of albums, artists and labels, a user's
 * collections and ratings, and the years, months and days in which items were added or played.
 * Every action calls one letter-service method and returns its result, or logs the exception and
 * returns 500. The played-date actions first write the caller's user id onto the injected
 * remote-user object, then call service methods that take no user argument, so the order of those
 * two steps matters. All routes start with a slash and are therefore absolute, independent of any
 * controller prefix.
 */
using System;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v4.Base;
using Streamer.Models.Interfaces;
using Streamer.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v4
{
    public class LetterController : ApiV4ControllerBase
    {
        #region Constructor

        public LetterController(ILetterService letterService, ILog log, IHeliumRemoteUser heliumRemoteUser)
        {
            _heliumRemoteUser = heliumRemoteUser;
            _letterService = letterService;
            _log = log;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Shared remote-user object; the played-date actions assign its UserId before querying.
        /// </summary>
        private readonly IHeliumRemoteUser _heliumRemoteUser;
        private readonly ILetterService _letterService;
        private readonly ILog _log;

        #endregion

        #region Methods

        [Route("/api/v4/albums/letters")]
        public IActionResult GetAlbumLettersApi()
        {
            try
            {
                var letters = _letterService.AlbumLetters();
                return Ok(letters);
            }
            catch (Exception exception)
            {
                _log.Error("Unable to get album letters", exception);
                return StatusCode(500);
            }
        }

        [Route("/api/v4/artists/letters")]
        public IActionResult GetArtistLettersApi()
        {
            try
            {
                var letters = _letterService.ArtistLetters();
                return Ok(letters);
            }
            catch (Exception exception)
            {
                _log.Error("Unable to get artist letters", exception);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Returns the same data as the artists letters route, since both call ArtistLetters.
        /// </summary>
        [Route("/api/v4/albumartists/letters")]
        public IActionResult GetAlbumArtistLettersApi()
        {
            try
            {
                var letters = _letterService.ArtistLetters();
                return Ok(letters);
            }
            catch (Exception exception)
            {
                _log.Error("Unable to get artist letters", exception);
                return StatusCode(500);
            }
        }

        [Route("/api/v4/labels/letters")]
        public IActionResult GetLabelLettersApi()
        {
            try
            {
                var letters = _letterService.LabelLetters();
                return Ok(letters);
            }
            catch (Exception exception)
            {
                _log.Error("Unable to get label letters", exception);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// userId is not in the template, so it is bound from the query string, and a request
        /// without it binds 0.
        /// </summary>
        [Route("/api/v4/collections")]
        public IActionResult GetCollectionsApi(int userId)
        {
            try
            {
                var collections = _letterService.GetCollections(userId);
                return Ok(collections);
            }
            catch (Exception exception)
            {
                _log.Error("Unable to get collections", exception);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// As with collections, the user id goes to the service as an argument rather than through
        /// the remote-user object.
        /// </summary>
        [Route("/api/v4/ratings")]
        public IActionResult GetRatingsApi(int userId)
        {
            try
            {
                var collections = _letterService.GetRatings(userId);
                return Ok(collections);
            }
            catch (Exception exception)
            {
                _log.Error("Unable to get collections", exception);
                return StatusCode(500);
            }
        }

        [Route("/api/v4/years/added")]
        public IActionResult GetAddedYearsApi()
        {
            try
            {
                var years = _letterService.AddedYears();
                return Ok(years);
            }
            catch (Exception exception)
            {
                _log.Error("Unable to get added years", exception);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Overload of the added-years action, selected by the extra year segment; the service
        /// returns the months for that year.
        /// </summary>
        [Route("/api/v4/years/added/months/{year}")]
        public IActionResult GetAddedYearsApi(int year)
        {
            try
            {
                var months = _letterService.AddedYearsMonths(year);
                return Ok(months);
            }
            catch (Exception exception)
            {
                _log.Error("Unable to get added years", exception);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// year and month are passed to the service without any range check in this action.
        /// </summary>
        [Route("/api/v4/years/added/day/{year}/{month}")]
        public IActionResult GetAddedDaysApi(int year, int month)
        {
            try
            {
                var days = _letterService.AddedYearsMonthsDays(year, month);
                return Ok(days);
            }
            catch (Exception exception)
            {
                _log.Error("Unable to get added days", exception);
                return StatusCode(500);
            }
        }

        [Route("/api/v4/years/played")]
        public IActionResult GetPlayedYearsApi(int userId)
        {
            try
            {
                // Must come before the service call: PlayedYears takes no user argument, so this
                // assignment is the only way this action passes the user id on.
                _heliumRemoteUser.UserId = userId;
                var years = _letterService.PlayedYears();
                return Ok(years);
            }
            catch (Exception exception)
            {
                _log.Error("Unable to get played years", exception);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// userId again comes from the query string, so a request such as
        /// /api/v4/years/played/months/2020?userId=3 sets user 3 before listing that year's months.
        /// </summary>
        [Route("/api/v4/years/played/months/{year}")]
        public IActionResult GetPlayedYearsApi(int year, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                var months = _letterService.PlayedYearsMonths(year);
                return Ok(months);
            }
            catch (Exception exception)
            {
                _log.Error("Unable to get played years", exception);
                return StatusCode(500);
            }
        }

        [Route("/api/v4/years/played/day/{year}/{month}")]
        public IActionResult GetPlayedDaysApi(int year, int month, int userId)
        {
            try
            {
                // Same ordering as the other played actions: the id is set on the shared object
                // first, then the day query runs for the given year and month.
                _heliumRemoteUser.UserId = userId;
                var days = _letterService.PlayedYearsMonthsDays(year, month);
                return Ok(days);
            }
            catch (Exception exception)
            {
                _log.Error("Unable to get played days", exception);
                return StatusCode(500);
            }
        }

        #endregion
    }
}
