/*
 * Serves track lists and track edits over HTTP under api/v4/tracks, and each action hands its work
 * to the track service. Any exception is logged and turned into an empty 500 response. The legacy
 * actions pass their route values straight to the service. The newer actions first copy the
 * caller's userId onto the shared remote-user object, so the user is already set when the service
 * is called. The two report actions are POST-only: they await the service and answer 202 Accepted,
 * and the playing report also records a feature-usage event.
 */
using System;
using System.Threading.Tasks;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Parameters.Player;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Streamer.Models.Entities.Filters;
using Streamer.Models.Entities.Request;
using Streamer.Models.Entities.Request.Powershell;
using Streamer.Models.Interfaces;
using Streamer.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v4
{
    /// <summary>
    /// Actions that carry only a Route attribute answer any HTTP method, so the GET-style names
    /// here are not enforced; only the two report actions are limited to POST.
    /// </summary>
    [Route("api/v4/tracks")]
    public class TracksController : Controller
    {
        /// <summary>
        /// Does the data work for every action; the controller itself only reshapes the outcome
        /// into a status code.
        /// </summary>
        private readonly ITrackService _trackService;
        private readonly ILog _logger;
        private readonly IExceptionLess _exceptionLess;
        private readonly IBpmCalculator _bpmCalculator;
        /// <summary>
        /// Written by the newer actions with the request's userId just before the service call; the
        /// legacy and report actions never set it.
        /// </summary>
        private readonly IHeliumRemoteUser _heliumRemoteUser;

        /// <summary>
        /// Dependencies are stored exactly as given, with no null checks.
        /// </summary>
        public TracksController(
            ITrackService trackService,
            ILog logger,
            IExceptionLess exceptionLess,
            IBpmCalculator bpmCalculator,
            IHeliumRemoteUser heliumRemoteUser)
        {
            _trackService = trackService;
            _logger = logger;
            _exceptionLess = exceptionLess;
            _bpmCalculator = bpmCalculator;
            _heliumRemoteUser = heliumRemoteUser;
        }

        #region Legacy Api

        /// <summary>
        /// Returns all tracks matching the filter
        /// </summary>
        [Route("")]
        public IActionResult GetAll(TrackFilter trackFilter)
        {
            // Every action repeats this pattern: the service result goes to 200 OK, and any
            // exception is logged with a fixed message and turned into a bare 500, so clients
            // never see the exception text.
            try
            {
                // trackFilter is a complex type without a source attribute, so it is bound from
                // route, query or form values rather than the request body.
                var trackListViewModel = _trackService.GetAllVirtual(trackFilter);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("{id}")]
        public IActionResult ById(int id)
        {
            try
            {
                // id comes from the route segment; a segment that is not an integer gives no route
                // value, so id is left at 0 unless a query value supplies it.
                var trackViewModel = _trackService.Get(id);
                return Ok(trackViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("bylabel/{id}")]
        public IActionResult GetByLabel(int id)
        {
            try
            {
                // For the label route, only the route id is given to the service.
                var trackListViewModel = _trackService.GetByLabel(id);

                return Ok(trackListViewModel);
            }
            catch(Exception e)
            {
                _logger.Error("A fatal error occurred when getting tracks.", e);
                return StatusCode(500);
            }

        }

        [Route("byartist/{artistId}")]
        public IActionResult GetByArtist(int artistId, TrackFilter trackFilter)
        {
            try
            {
                // artistId is bound from the route token of the same name.
                var result = _trackService.GetByArtist(artistId, null);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("byplaylist/{id}")]
        public IActionResult GetByPlaylist(int id, TrackFilter trackFilter)
        {
            try
            {
                // false is passed as the third argument, as in GetByPlaylistApi below, so both
                // routes call the service the same way.
                var trackListViewModel = _trackService.GetByPlaylist(id, null, false);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("bysmartplaylist/{id}")]
        public IActionResult GetBySmartPlaylist(int id, TrackFilter trackFilter)
        {
            try
            {
                var trackListViewModel = _trackService.GetBySmartPlaylist(id, null);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("bygenre/{id}")]
        public IActionResult GetByGenre(int id, TrackFilter trackFilter)
        {
            try
            {
                var trackListViewModel = _trackService.GetByGenre(id, null);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("byyear/{year}")]
        public IActionResult GetByYear(int year, TrackFilter trackFilter)
        {
            try
            {
                // year is taken from the route as a plain integer, with no range check here.
                var trackListViewModel = _trackService.GetByYear(year, null);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        #endregion


        [Route("genre/{id}")]
        public IActionResult GetByGenreApi(int id, int userId)
        {
            try
            {
                // userId is a non-nullable int read from the query string; if it is absent,
                // binding leaves it at 0 without error, so requests that omit it run as user 0.
                _heliumRemoteUser.UserId = userId;
                var trackListViewModel = _trackService.GetByGenre(id, null);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("rating/{id}")]
        public IActionResult GetByRatingApi(int id, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                // The rating id is passed through unchanged; any range it must fall in is not
                // checked here.
                var trackListViewModel = _trackService.GetByRating(id, null);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("volumes/{id}")]
        public IActionResult GetByVolumeApi(int id, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                var trackListViewModel = _trackService.GetByVolume(id, null);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("favourites")]
        public IActionResult GetByFavouritesApi(int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                // This is the only list call with no argument, so the user set just above is the
                // only input to the query.
                var trackListViewModel = _trackService.GetByFavourite();
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when getting favourite tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("played/{date}")]
        public IActionResult GetByPlayedDateApi(string date, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                // date is handed over as the raw route string, with no parsing or format check
                // done in the controller.
                var trackListViewModel = _trackService.GetByPlayedDateApi(date);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when getting played date tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("playlist/{id}")]
        public IActionResult GetByPlaylistApi(int id, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                var trackListViewModel = _trackService.GetByPlaylist(id, null, false);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        [Route("smartplaylists/{id}")]
        public IActionResult GetBySmartPlaylistApi(int id, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                var trackListViewModel = _trackService.GetBySmartPlaylist(id, null);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                // The message text, internal spacing included, goes to the log verbatim.
                _logger.Error("A fatal error occurred when getting tracks from smart    list.", e);
                return StatusCode(500);
            }
        }



        [Route("search/{expression}")]
        public IActionResult GetBySearchApi(string expression, int userId, bool complexSearch = false)
        {
            try
            {
                // The user must be set before the search, because the service call on the next
                // line runs after it on the same shared object.
                _heliumRemoteUser.UserId = userId;

                // complexSearch defaults to false when the query string omits it, so
                // ".../search/abc?userId=3" runs the simple search.
                var trackListViewModel = _trackService.GetByExpression(expression, complexSearch);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when getting tracks from search.", e);
                return StatusCode(500);
            }
        }


        [Route("customsearch")]
        public IActionResult GetByCustomSearch(CustomSearchParams searchParams)
        {
            try
            {
                // searchParams is bound from query or form values rather than the body. No user is
                // set for this action, so the remote user keeps whatever value it already has.
                var trackListViewModel = _trackService.GetByCustomSearch(searchParams);
                return Ok(trackListViewModel);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when getting tracks from custom search.", e);
                return StatusCode(500);
            }
        }


        [Route("lyrics/{detailId}")]
        public IActionResult GetLyricsApi(int detailId)
        {
            try
            {
                // If GetLyrics returns null, Trim throws a NullReferenceException, which becomes a
                // 500. Otherwise the trimmed text is serialized into a JSON string literal, so "
                // la\nla " is sent as the quoted, escaped text "la\nla", quotes included.
                var result = JsonConvert.SerializeObject(_trackService.GetLyrics(detailId).Trim());
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when getting lyrics.", e);
                return StatusCode(500);
            }
        }

        [Route("setfavourite/{detailId}")]
        public IActionResult GetSetFavouriteApi(int detailId, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;

                // The true flag marks the track; the unset route below sends false to the same
                // method, so both share one code path.
                _trackService.SetFavourite(detailId, true);
                return Ok();
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when setting track favourite.", e);
                return StatusCode(500);
            }
        }

        [Route("unsetfavourite/{detailId}")]
        public IActionResult GetUnsetFavouriteApi(int detailId, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;

                _trackService.SetFavourite(detailId, false);
                return Ok();
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when setting track favourite.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// This action shares its C# name with the unset action as an overload, but routing uses
        /// the attribute, so the setrating URL reaches it. The rating is given to the service with
        /// no range check here.
        /// </summary>
        [Route("setrating/{detailId}/{rating}")]
        public IActionResult GetUnsetFavouriteApi(int detailId, int rating, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;

                // Both detailId and rating come from route segments.
                _trackService.SetRating(detailId, rating);
                return Ok();
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when setting track rating.", e);
                return StatusCode(500);
            }
        }

        [Route("similar/{detailId}")]
        public IActionResult GetSimilarApi(int detailId, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;

                // The similar-track result is returned as the service produces it.
                var result = _trackService.Similar(detailId);

                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when setting track rating.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The route token is albumId but the parameter is albumid; model binding ignores case, so
        /// the value still arrives.
        /// </summary>
        [Route("album/{albumId}")]
        public IActionResult GetByAlbumApi(int albumid, int userId)
        {
            try
            {
                _heliumRemoteUser.UserId = userId;
                var result = _trackService.ByAlbum(albumid);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error occurred when setting track rating.", e);
                return StatusCode(500);
            }
        }


        /// <summary>
        /// This action and the next are the only ones limited to POST, and neither sets the remote
        /// user.
        /// </summary>
        [Route("report/played")]
        [HttpPost]
        public async Task<IActionResult> ReportPlayed([FromBody] TrackPlayedRequest trackPlayedRequest)
        {
            try
            {
                // The play counter update is awaited, so 202 is sent only after it finishes; a
                // failure inside it becomes a 500 instead.
                await _trackService.UpdatePlayCounterAsync(trackPlayedRequest);
                return Accepted();
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when reporting track played.", e);
                return StatusCode(500);
            }
        }

        [Route("report/playing")]
        [HttpPost]
        public async Task<IActionResult> ReportPlaying([FromBody] int trackId)
        {
            try
            {
                await _trackService.ReportPlayingAsync(trackId);
                // Feature usage is recorded only after the playing report succeeds. If the
                // recording itself throws, the client gets a 500 even though the report already
                // went through.
                _exceptionLess.CreateFeatureUsage("Play track", "Player", "Track");
                return Accepted();
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when reporting track played.", e);
                return StatusCode(500);
            }
        }
    }
}
