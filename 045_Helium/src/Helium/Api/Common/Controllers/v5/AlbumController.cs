/*
 * Serves album lookups and album picture changes over HTTP under api/v5/albums. Each action
 * forwards route, query or body values to one of three injected services and wraps the result in
 * Ok. Read actions go to the album service. The name-based label lookup first asks the label
 * service to turn a decoded name into an id, then reuses the same album query as the id route.
 * Picture actions go to the album picture service, with either a URL or the raw bytes of an
 * uploaded file. Every service call runs inside ExecuteActionAsync or ExecuteAction from the base
 * class, which is built with the log passed to the constructor.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Common.Controllers.v5.Base;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Web;

namespace Helium.Api.Common.Controllers.v5
{
  /// <summary>
  /// Templates on the actions that start with a slash are absolute in ASP.NET Core and ignore this
  /// prefix, so those actions answer at two or three unrelated URLs.
  /// </summary>
  [Route("api/v5/albums")]
  public class AlbumController : ApiV5ControllerBase
  {
    /// <summary>
    /// All three services are injected once and only read afterwards; no action keeps state of its
    /// own between requests.
    /// </summary>
    private readonly IAlbumService _albumService;
    private readonly ILabelService _labelService;
    private readonly IAlbumPictureService _albumPictureService;

    public AlbumController(IAlbumService albumService,
                           IImLog log,
                           ILabelService labelService,
                           IAlbumPictureService albumPictureService) : base(log)
    {
      _albumService = albumService;
      _labelService = labelService;
      _albumPictureService = albumPictureService;
    }

    /// <summary>
    /// No HTTP verb attribute is set here, so ASP.NET Core matches this and the other unmarked
    /// actions for any method, not only GET.
    /// </summary>
    [Route("")]
    public async Task<IActionResult> Get(AlbumFilter albumFilter)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.Get(albumFilter);
        return Ok(albums);
      });
    }

    /// <summary>
    /// The int constraint makes a non-numeric segment such as albums/abc fall through to other
    /// routes instead of binding to id.
    /// </summary>
    [Route("{id:int}")]
    public async Task<IActionResult> GetById([FromRoute] int id)
    {
      return await ExecuteActionAsync(async () =>
      {
        var album = await _albumService.GetById(id);
        return Ok(album);
      });
    }

    /// <summary>
    /// POST is used so the id list travels in the body as a JSON array such as [3, 7, 12] rather
    /// than in the URL.
    /// </summary>
    [Route("byids")]
    [HttpPost]
    public async Task<IActionResult> GetByIdList([FromBody] int[] ids)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetByIdList(ids);
        return Ok(albums);
      });
    }

    /// <summary>
    /// label/{labelId} has two segments while label/name/{label} has three, so the int and string
    /// overloads of GetByLabel do not compete for the same URL.
    /// </summary>
    [Route("bylabel/{labelId}")]
    [Route("label/{labelId}")]
    public async Task<IActionResult> GetByLabel([FromRoute] int labelId)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetByLabel(labelId);
        return Ok(albums);
      });
    }

    [Route("/api/v5/label/albums/{label}")]
    [Route("label/name/{label}")]
    public async Task<IActionResult> GetByLabel([FromRoute] string label)
    {
      return await ExecuteActionAsync(async () =>
      {
        // HttpUtility.UrlDecode also turns plus signs into spaces, so a segment written as
        // Blue+Note is looked up as "Blue Note".
        var decoded = HttpUtility.UrlDecode(label);
        // The name is resolved synchronously to an id; from here on the request follows the same
        // path as GetByLabel(int).
        var labelId = _labelService.GetLabelIdByName(decoded);
        var albums = await _albumService.GetByLabel(labelId);
        return Ok(albums);
      });
    }

    /// <summary>
    /// One action is reachable at three addresses: the absolute artist/albums path and the two
    /// relative ones under albums.
    /// </summary>
    [Route("/api/v5/artist/albums/{artistId}")]
    [Route("byartist/{artistId}")]
    [Route("artist/{artistId}")]
    public async Task<IActionResult> GetByArtist([FromRoute] int artistId)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetByArtist(artistId);
        return Ok(albums);
      });
    }

    [Route("appearances/byartist/{artistId}")]
    [Route("appearances/artist/{artistId}")]
    public async Task<IActionResult> GetAppearancesByArtist([FromRoute] int artistId)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetAppearancesByArtist(artistId);
        return Ok(albums);
      });
    }

    [Route("bygenre/{genreId}")]
    [Route("genre/{genreId}")]
    public async Task<IActionResult> GetByGenre([FromRoute] int genreId, [FromQuery] AlbumFilter albumFilter)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetByGenre(genreId, albumFilter);
        return Ok(albums);
      });
    }

    [Route("/api/v5/year/albums/{year}")]
    [Route("byyear/{year}")]
    [Route("year/{year}")]
    public async Task<IActionResult> GetByYear([FromRoute] int year, [FromQuery] AlbumFilter albumFilter)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetByYear(year, albumFilter);
        return Ok(albums);
      });
    }

    [Route("series/{series}")]
    public async Task<IActionResult> GetBySeries([FromRoute] string series, [FromQuery] AlbumFilter albumFilter)
    {
      return await ExecuteActionAsync(async () =>
      {
        // Decoded the same way as label names, so plus signs in a series name become spaces before
        // the lookup.
        var decoded = HttpUtility.UrlDecode(series);
        var albums = await _albumService.GetBySeries(decoded, albumFilter);
        return Ok(albums);
      });
    }

    [Route("releasetype/{releaseType}")]
    public async Task<IActionResult> GetByReleaseType([FromRoute] int releaseType, [FromQuery] AlbumFilter albumFilter)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetByReleaseType(releaseType, albumFilter);
        return Ok(albums);
      });
    }

    [Route("letter/{letter}")]
    public async Task<IActionResult> GetByLetter([FromRoute] string letter)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetByLetter(letter);
        return Ok(albums);
      });
    }

    [Route("/api/v5/collections/albums/{collectionId}")]
    [Route("collection/{collectionId}")]
    public async Task<IActionResult> GetByCollection(int collectionId)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetByCollection(collectionId);
        return Ok(albums);
      });
    }

    /// <summary>
    /// The date segment is passed on as raw text; any parsing or format check happens in the
    /// service, not here.
    /// </summary>
    [Route("added/{date}")]
    public async Task<IActionResult> GetByAddedDate([FromRoute] string date)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetAlbumsByAddedDate(date);
        return Ok(albums);
      });
    }

    /// <summary>
    /// added/year/2021 has three segments and cannot match added/{date}, which has two, so the year
    /// form never reaches GetByAddedDate.
    /// </summary>
    [Route("added/year/{year:int}")]
    public async Task<IActionResult> GetByAddedYear([FromRoute] int year)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetAlbumsByAddedYear(year);
        return Ok(albums);
      });
    }

    /// <summary>
    /// Month is bound as a plain int with no range check here, so a value like 13 is handed to the
    /// service unchanged.
    /// </summary>
    [Route("added/year/{year:int}/month/{month:int}")]
    public async Task<IActionResult> GetByAddedYearMonth([FromRoute] int year, [FromRoute] int month)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetAlbumsByAddedYearMonth(year, month);
        return Ok(albums);
      });
    }

    [Route("artistletter/{letter}")]
    public async Task<IActionResult> GetByArtistLetter([FromRoute] string letter)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetAlbumsByArtistLetter(letter);
        return Ok(albums);
      });
    }

    [Route("titleletter/{letter}")]
    public async Task<IActionResult> GetByTitleLetter([FromRoute] string letter)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetAlbumsByTitleLetter(letter);
        return Ok(albums);
      });
    }

    [Route("played/year/{year:int}")]
    public async Task<IActionResult> GetByPlayedYear([FromRoute] int year)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetAlbumsByPlayedYear(year);
        return Ok(albums);
      });
    }

    [Route("played/year/{year:int}/month/{month:int}")]
    public async Task<IActionResult> GetByPlayedYearMonth([FromRoute] int year, [FromRoute] int month)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetAlbumsByPlayedYearMonth(year, month);
        return Ok(albums);
      });
    }

    [Route("temperature/{temperature:int}")]
    public async Task<IActionResult> GetByTemperature([FromRoute] int temperature)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetAlbumsByTemperature(temperature);
        return Ok(albums);
      });
    }

    [Route("search/{expr}")]
    public async Task<IActionResult> GetBySearch([FromRoute] string expr)
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetBySearch(expr);
        return Ok(albums);
      });
    }

    [Route("favourites")]
    public async Task<IActionResult> GetByFavourite()
    {
      return await ExecuteActionAsync(async () =>
      {
        var albums = await _albumService.GetByFavourite();
        return Ok(albums);
      });
    }

    [Route("favourites/{albumId}")]
    [HttpPut]
    public async Task<IActionResult> UpdateFavourite([FromRoute] int albumId, [FromBody] UpdateFavouriteRequest request)
    {
      // This check runs before ExecuteActionAsync, so a mismatch throws directly out of the action
      // rather than inside the wrapper used by the other actions.
      if (albumId != request.Id)
      {
        throw new ArgumentException($"Album id ({albumId}) and id ({request.Id}) does not match.");
      }
      return await ExecuteActionAsync(async () =>
      {
        // Only the route id is passed on; request.Id is used solely for the consistency check
        // above.
        await _albumService.SetFavourite(albumId, request.IsFavourite);
        return Ok();
      });
    }

    [Route("{albumId:int}/cache/invalidate")]
    [HttpPost]
    public IActionResult InvalidateCache([FromRoute] int albumId)
    {
      // The synchronous ExecuteAction is used because InvalidateCache is called without await and
      // this action returns IActionResult directly.
      return ExecuteAction(() =>
      {
        _albumService.InvalidateCache(albumId);
        return Ok();
      });
    }

    /// <summary>
    /// albumId has no attribute but still binds from the route value of the same name; the filter
    /// binds from the remaining request data.
    /// </summary>
    [Route("similar/{albumId}")]
    public async Task<IActionResult> GetSimilar(int albumId, AlbumFilter albumFilter)
    {
      return await ExecuteActionAsync(async () =>
      {
        var similar = await _albumService.GetSimilar(albumId, albumFilter);
        return Ok(similar);
      });
    }

    [Route("{albumId}/picture/discogs-candidates")]
    [HttpPost]
    public async Task<IActionResult> SearchDiscogsPictureCandidates([FromRoute] int albumId, [FromBody] AlbumPictureSearchRequest request)
    {
      return await ExecuteActionAsync(async () =>
      {
        // The request body carries the search terms; the candidates are returned for a caller to
        // pick one, and nothing is stored here.
        var candidates = await _albumPictureService.SearchDiscogsCandidates(albumId, request);
        return Ok(candidates);
      });
    }

    // Sets the album picture from an image URL
    [Route("{albumId}/picture")]
    [HttpPut]
    public async Task<IActionResult> SetPicture([FromRoute] int albumId, [FromBody] AlbumPictureFromUrlRequest request)
    {
      return await ExecuteActionAsync(async () =>
      {
        await _albumPictureService.SetPictureFromUrl(albumId, request.ImageUrl);
        return Ok();
      });
    }

    // Uploads an image file as the album picture
    [Route("{albumId}/picture/upload")]
    [HttpPost]
    public async Task<IActionResult> UploadPicture([FromRoute] int albumId, IFormFile file)
    {
      return await ExecuteActionAsync(async () =>
      {
        // A missing form field and an empty file are both rejected with 400 before the picture
        // service is called, so it never receives zero bytes.
        if (file == null || file.Length == 0)
        {
          return BadRequest("No image data provided.");
        }

        // The upload is buffered fully in memory because the service takes a byte array, not a
        // stream.
        using (var stream = new MemoryStream())
        {
          await file.CopyToAsync(stream);
          // Path.GetExtension keeps the dot and the case, so cover.JPG gives ".JPG", and a name
          // with no extension gives an empty string.
          await _albumPictureService.SetPictureFromBytes(albumId, stream.ToArray(), Path.GetExtension(file.FileName));
        }

        return Ok();
      });
    }

    // Removes the album picture
    [Route("{albumId}/picture")]
    [HttpDelete]
    public async Task<IActionResult> ClearPicture([FromRoute] int albumId)
    {
      return await ExecuteActionAsync(async () =>
      {
        // Unlike UploadPicture there is no input check; the route id alone decides which album
        // loses its picture.
        await _albumPictureService.ClearPicture(albumId);
        return Ok();
      });
    }
  }
}
