/*
 * Exposes track queries and track updates over HTTP under api/v4/tracks, handing each action to
 * the track service and wrapping what comes back in an HTTP result. Every action first writes its
 * name and arguments through AddToLog from the base controller, then makes one service call. Any
 * exception is written to the error log and becomes a bare 500 with no body. Many actions first
 * assign the caller's userId to the shared remote-user object, and the service call after that
 * assignment depends on it having been made. Queries answer 200 with the service result, and the
 * two report actions answer 202 Accepted.
 */
using System;
using Helium.Api.Models.Interfaces.Services;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.StreamerConfiguration;

namespace Streamer.Api.Controllers.Api.v4
{
    /// <summary>
    /// The prefix applies to every action below; actions with only a Route attribute and no verb
    /// attribute match any HTTP method, not just GET.
    /// </summary>
    [Route("api/v4/tracks")]
    public class TracksController : Base.ApiV4ControllerBase
    {
        private readonly ITrackService _trackService;
        /// <summary>
        /// Receives the error for every failed action, and no failure reaches the client beyond the
        /// 500 status.
        /// </summary>
        private readonly IImLog _logger;
        /// <summary>
        /// Used only by ReportPlaying, to record a feature-usage event after a successful report.
        /// </summary>
        private readonly IExceptionLess _exceptionLess;
        private readonly IBpmCalculator _bpmCalculator;
        /// <summary>
        /// Holds the user the service calls act for; the query-string userId is copied in here
        /// before those calls.
        /// </summary>
        private readonly IHeliumRemoteUser _heliumRemoteUser;


        /// <summary>
        /// All dependencies come from the container; config goes to the base controller, and
        /// Category labels this controller as "Tracks" there.
        /// </summary>
        public TracksController(
            ITrackService trackService,
            IImLog logger,
            IExceptionLess exceptionLess,
            IBpmCalculator bpmCalculator,
            IHeliumRemoteUser heliumRemoteUser,
            IStreamerConfiguration config
            ) : base(config)
        {
            _trackService = trackService;
            _logger = logger;
            _exceptionLess = exceptionLess;
            _bpmCalculator = bpmCalculator;
            _heliumRemoteUser = heliumRemoteUser;
            Category = "Tracks";
        }

        #region GET

        /// <summary>
        /// TrackFilter is a complex type with no source attribute, so it is filled from request
        /// values such as the query string. The whole filter goes to GetAllVirtual unchanged.
        /// </summary>
        [Route("")]
        public IActionResult GetAll(TrackFilter trackFilter)
        {
            try
            {
                AddToLog("Get");
                var result = _trackService.GetAllVirtual(trackFilter);
                return Ok(result);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the client sees only the status code,
                // never the message.
                _logger.Error("A fatal error occurred when getting tracks.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The {id} segment has no type constraint. A non-numeric segment such as "abc" still
        /// routes here, binding fails, and id keeps its default of 0 before Get runs.
        /// </summary>
        [Route("{id}")]
        public IActionResult ById(int id)
        {
            try
            {
                AddToLog($"ById: {id}");
                var result = _trackService.Get(id);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when getting tracks.", ex);
                return StatusCode(500);
            }
        }

        [Route("bylabel/{id}")]
        public IActionResult GetByLabel(int id)
        {
            try
            {
                AddToLog($"GetByLabel: {id}");
                var result = _trackService.GetByLabel(id);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when getting tracks.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The service call is asynchronous and is awaited, so a fault inside it lands in the catch
        /// below and gives a 500.
        /// </summary>
        [Route("byartist/{artistId}")]
        public async Task<IActionResult> GetByArtist(int artistId, TrackFilter trackFilter)
        {
            try
            {
                AddToLog($"GetByArtist: {artistId}");
                var result = await _trackService.GetByArtist(artistId, trackFilter);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", ex);
                return StatusCode(500);
            }
        }

        [Route("byplaylist/{id}")]
        public IActionResult GetByPlaylist(int id, TrackFilter trackFilter)
        {
            try
            {
                AddToLog($"GetByPlaylist: {id}");
                // The service receives a new filter whose PageSize is int.MaxValue. Paging
                // therefore returns the whole playlist as one page, whatever its length.
                var result = _trackService.GetByPlaylist(id, new TrackFilter { PageSize = int.MaxValue });
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", ex);
                return StatusCode(500);
            }
        }

        [Route("bysmartplaylist/{id}")]
        public async Task<IActionResult> GetBySmartPlaylist(int id, TrackFilter trackFilter)
        {
            try
            {
                AddToLog($"GetBySmartPlaylist: {id}");
                var result = await _trackService.GetBySmartPlaylist(id, trackFilter);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", ex);
                return StatusCode(500);
            }
        }

        [Route("bygenre/{id}")]
        public IActionResult GetByGenre(int id, TrackFilter trackFilter)
        {
            try
            {
                AddToLog($"GetByGenre: {id}");
                var result = _trackService.GetByGenre(id, trackFilter);
                return Ok(result);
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
                AddToLog($"GetByYear: {year}");
                var result = _trackService.GetByYear(year, trackFilter);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.Error("A fatal error ocurred when getting tracks.", e);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// This action and the other "Api" actions below take userId from the query string. A
        /// missing userId binds as 0, and 0 is then assigned as the current user.
        /// </summary>
        [Route("genre/{id}")]
        public IActionResult GetByGenreApi(int id, int userId)
        {
            try
            {
                AddToLog($"GetByGenreApi: {id}, {userId}");
                // Must run before the service call, which works for whichever user is set here.
                // GetByGenre then receives null instead of a filter.
                _heliumRemoteUser.UserId = userId;
                var result = _trackService.GetByGenre(id, null);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when getting tracks.", ex);
                return StatusCode(500);
            }
        }

        [Route("rating/{id}")]
        public IActionResult GetByRatingApi(int id, int userId)
        {
            try
            {
                AddToLog($"GetByRatingApi: {id}, {userId}");
                _heliumRemoteUser.UserId = userId;
                // The rating id from the route is the only criterion, and no filter is passed.
                var result = _trackService.GetByRating(id, null);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when getting tracks.", ex);
                return StatusCode(500);
            }
        }

        [Route("volumes/{id}")]
        public IActionResult GetByVolumeApi(int id, int userId)
        {
            try
            {
                AddToLog($"GetByVolumeApi: {id}, {userId}");
                _heliumRemoteUser.UserId = userId;
                // The volume id is passed with a null filter, the same as the genre and rating
                // lookups.
                var result = _trackService.GetByVolume(id, null);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when getting tracks.", ex);
                return StatusCode(500);
            }
        }

        [Route("favourites")]
        public IActionResult GetByFavouritesApi(int userId)
        {
            try
            {
                AddToLog($"GetByFavouritesApi: {userId}");
                _heliumRemoteUser.UserId = userId;
                // The service call takes no arguments, so the user assigned just above is the only
                // input that selects the favourites.
                var result = _trackService.GetByFavourite();
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when getting favourite tracks.", ex);
                return StatusCode(500);
            }
        }

        [Route("played/{date}")]
        public IActionResult GetByPlayedDateApi(string date, int userId)
        {
            try
            {
                AddToLog($"GetByPlayedDateApi: {date}, {userId}");
                _heliumRemoteUser.UserId = userId;
                // date comes from the route as raw text and is not parsed here; any format
                // checking happens in the service.
                var result = _trackService.GetByPlayedDate(date);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when getting played date tracks.", ex);
                return StatusCode(500);
            }
        }

        [Route("playlist/{id}")]
        public IActionResult GetByPlaylistApi(int id, int userId)
        {
            try
            {
                AddToLog($"GetByPlaylistApi: {id}, {userId}");
                _heliumRemoteUser.UserId = userId;
                // Uses the same unbounded page size as GetByPlaylist, so the caller's playlist
                // comes back in one page.
                var result = _trackService.GetByPlaylist(id, new TrackFilter { PageSize = int.MaxValue });
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when getting tracks.", ex);
                return StatusCode(500);
            }
        }

        [Route("smartplaylists/{id}")]
        public async Task<IActionResult> GetBySmartPlaylistApi(int id, int userId)
        {
            try
            {
                AddToLog($"GetBySmartPlaylistApi: {id}, {userId}");
                _heliumRemoteUser.UserId = userId;
                // Awaited with a null filter, so the smart playlist's tracks come back as the
                // service returns them with no extra filtering.
                var result = await _trackService.GetBySmartPlaylist(id, null);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when getting tracks from smart    list.", ex);
                return StatusCode(500);
            }
        }

        [Route("search/{expression}")]
        public IActionResult GetBySearchApi(string expression, SearchTrackFilter trackFilter)
        {
            try
            {
                // The log line records trackFilter as its ToString text, not the search expression
                // from the route.
                AddToLog($"GetBySearchApi: {trackFilter}");
                var result = _trackService.GetByExpression(expression, trackFilter);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when getting tracks from search.", ex);
                return StatusCode(500);
            }
        }

        [Route("customsearch")]
        public IActionResult GetByCustomSearch(CustomSearchParams searchParams)
        {
            try
            {
                // Field and Value are logged before the search, so the log still shows the
                // requested criteria when the search fails.
                AddToLog($"GetByCustomSearch: {searchParams.Field}, {searchParams.Value}");
                var result = _trackService.GetByCustomSearch(searchParams);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when getting tracks from custom search.", ex);
                return StatusCode(500);
            }
        }

        [Route("lyrics/{detailId}")]
        public IActionResult GetLyricsApi(int detailId)
        {
            try
            {
                AddToLog($"GetLyricsApi: {detailId}");
                // Lyrics is trimmed and then serialized to a JSON string literal before Ok, so
                // text "  la la " is returned as "\"la la\"" with the quotes included. If
                // GetLyrics or its Lyrics is null, the dereference throws and the client gets 500.
                var lyrics = Newtonsoft.Json.JsonConvert.SerializeObject(_trackService.GetLyrics(detailId).Lyrics.Trim());
                return Ok(lyrics);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when getting lyrics.", ex);
                return StatusCode(500);
            }
        }

        [Route("setfavourite/{detailId}")]
        public IActionResult GetSetFavouriteApi(int detailId, int userId)
        {
            try
            {
                AddToLog($"GetSetFavouriteApi: {detailId}, {userId}");
                _heliumRemoteUser.UserId = userId;
                // true marks the track detail as a favourite for the user set above; success
                // returns 200 with an empty body.
                _trackService.SetFavourite(detailId, true);
                return Ok();
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when setting track favourite.", ex);
                return StatusCode(500);
            }
        }

        [Route("unsetfavourite/{detailId}")]
        public IActionResult GetUnsetFavouriteApi(int detailId, int userId)
        {
            try
            {
                AddToLog($"GetUnsetFavouriteApi: {detailId}, {userId}");
                _heliumRemoteUser.UserId = userId;
                // Identical to the set action except that false is passed, clearing the favourite
                // flag.
                _trackService.SetFavourite(detailId, false);
                return Ok();
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when setting track favourite.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// Both values come from the route, so setrating/42/5 gives detailId 42 and rating 5, and
        /// userId is read from the query string.
        /// </summary>
        [Route("setrating/{detailId}/{rating}")]
        public async Task<IActionResult> GetUnsetFavouriteApi(int detailId, int rating, int userId)
        {
            try
            {
                AddToLog($"GetUnsetFavouriteApi: {detailId}, {rating}, {userId}");
                _heliumRemoteUser.UserId = userId;
                // Awaited, so 200 is sent only after SetRating completes; a thrown error becomes
                // 500 instead.
                await _trackService.SetRating(detailId, rating);
                return Ok();
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when setting track rating.", ex);
                return StatusCode(500);
            }
        }

        [Route("similar/{detailId}")]
        public async Task<IActionResult> GetSimilarApi(int detailId, int userId)
        {
            try
            {
                AddToLog($"GetSimilarApi: {detailId}, {userId}");
                _heliumRemoteUser.UserId = userId;
                // The similar tracks are computed for the user set just above and awaited before
                // they are returned.
                var result = await _trackService.SimilarAsync(detailId);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when setting track rating.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The route token is {albumId} while the parameter is albumid. Binding matches names
        /// without regard to case, so the segment still fills albumid.
        /// </summary>
        [Route("album/{albumId}")]
        public async Task<IActionResult> GetByAlbumApi(int albumid, int userId)
        {
            try
            {
                AddToLog($"GetByAlbumApi: {albumid}, {userId}");
                _heliumRemoteUser.UserId = userId;
                // ByAlbum is called synchronously and its result is returned directly as 200.
                var result = _trackService.ByAlbum(albumid);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error occurred when setting track rating.", ex);
                return StatusCode(500);
            }
        }

        #endregion




        #region POST

        /// <summary>
        /// The request body is read as JSON into TrackPlayedRequest. The play-counter update is
        /// awaited, so 202 is returned only after it has completed.
        /// </summary>
        [Route("report/played")]
        [HttpPost]
        public async System.Threading.Tasks.Task<IActionResult> ReportPlayed([FromBody]TrackPlayedRequest trackPlayedRequest)
        {
            try
            {
                AddToLog($"ReportPlayed");
                await _trackService.UpdatePlayCounterAsync(trackPlayedRequest);
                return Accepted();
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error ocurred when reporting track played.", ex);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The body must be a bare JSON number, e.g. a body of 17 gives trackId 17.
        /// </summary>
        [Route("report/playing")]
        [HttpPost]
        public async System.Threading.Tasks.Task<IActionResult> ReportPlaying([FromBody]int trackId)
        {
            try
            {
                AddToLog($"ReportPlaying: {trackId}");
                await _trackService.ReportPlayingAsync(trackId);
                // Runs only after ReportPlayingAsync succeeds. If that call throws, no usage event
                // is recorded and the client gets 500.
                _exceptionLess.CreateFeatureUsage("Play track", new[] {"Player", "Track"});
                return Accepted();
            }
            catch (Exception ex)
            {
                _logger.Error("A fatal error ocurred when reporting track played.", ex);
                return StatusCode(500);
            }
        }

        #endregion
    }
}
