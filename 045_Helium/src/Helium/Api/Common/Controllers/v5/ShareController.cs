/*
 * Serves small public HTML pages at share/track, share/album and share/artist, each carrying Open
 * Graph tags for a track, album or artist. Each action loads one item, answers 404 if it is
 * absent, and builds absolute image and share URLs from the request's own scheme and host. It then
 * takes a link into the web app from BuildRedirectUrl and returns inline HTML with every
 * interpolated value HTML-encoded. The three pages share the same markup and CSS and differ in the
 * data source, the text and the redirect path.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Api.Common.Controllers.v5.Base;
using Helium.Api.Logic;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Helium.Api.Common.Controllers.v5;

/// <summary>
/// The route has no api/v5 prefix, and the whole controller skips authorization, so these pages
/// load without signing in.
/// </summary>
[Route("share")]
[AllowAnonymous]
public class ShareController : ApiV5ControllerBase
{
    private readonly ITrackService _trackService;
    private readonly IAlbumDataAccess _albumDataAccess;
    private readonly IArtistDataAccess _artistDataAccess;

    public ShareController(ITrackService trackService, IAlbumDataAccess albumDataAccess, IArtistDataAccess artistDataAccess, IImLog log) : base(log)
    {
        _trackService = trackService;
        _albumDataAccess = albumDataAccess;
        _artistDataAccess = artistDataAccess;
    }

    [Route("track/{id}")]
    public IActionResult Track(int id)
    {
        return ExecuteAction(() =>
        {
            var track = _trackService.GetSimple(id);
            if (track == null) return NotFound();

            // The heading is built from artist and title, and a non-blank Remix wins over
            // Subtitle. For example, artist "A", title "B", remix "Club Mix" gives "A - B (Club
            // Mix)". The subtitle is used only when the remix is blank.
            var artist = track.Artist + " - " + track.Title;
            if (!string.IsNullOrWhiteSpace(track.Remix)) artist += $" ({track.Remix})";
            else if (!string.IsNullOrWhiteSpace(track.Subtitle)) artist += $" ({track.Subtitle})";

            // These URLs are absolute because Open Graph image and url values are read outside the
            // page. They point at whatever host and scheme the request came in on.
            var origin = $"{Request.Scheme}://{Request.Host}";
            var imageUrl = $"{origin}/images/album/{track.AlbumId}";
            var shareUrl = $"{origin}/share/track/{track.Id}";
            // The link opens the track's release page and passes playTrackId, which names the
            // track to play.
            var redirectUrl = BuildRedirectUrl($"/releases/{track.AlbumId}?playTrackId={track.Id}");

            // The CSS is inserted through a nested verbatim string inside an interpolation hole.
            // This way its braces are not read as interpolation and need no doubling.
            var html = $@"<!DOCTYPE html>
<html>
<head>
    <meta charset=""utf-8"" />
    <title>{WebUtility.HtmlEncode(artist)}</title>
    <meta property=""og:title"" content=""{WebUtility.HtmlEncode(artist)}"" />
    <meta property=""og:description"" content=""{WebUtility.HtmlEncode(track.AlbumName)}"" />
    <meta property=""og:image"" content=""{WebUtility.HtmlEncode(imageUrl)}"" />
    <meta property=""og:url"" content=""{WebUtility.HtmlEncode(shareUrl)}"" />
    <style>
{@"body { font-family: system-ui, sans-serif; background: #111; color: #eee; display: flex; align-items: center; justify-content: center; height: 100vh; margin: 0; }
.card { text-align: center; }
img { width: 200px; height: 200px; border-radius: 8px; object-fit: cover; }
h1 { font-size: 1.1rem; font-weight: 600; margin: 1rem 0; }
a.play { display: inline-block; padding: 0.6rem 1.4rem; background: #1db954; color: #fff; border-radius: 999px; text-decoration: none; font-weight: 600; }"}
    </style>
</head>
<body>
    <div class=""card"">
        <img src=""{WebUtility.HtmlEncode(imageUrl)}"" alt="""" />
        <h1>{WebUtility.HtmlEncode(artist)}</h1>
        <a class=""play"" href=""{WebUtility.HtmlEncode(redirectUrl)}"">▶ Play</a>
    </div>
</body>
</html>";

            // The page goes back as text/html, not JSON, so it renders directly in a browser.
            return Content(html, "text/html");
        });
    }

    [Route("album/{id}")]
    public Task<IActionResult> Album(int id)
    {
        return ExecuteActionAsync(async () =>
        {
            // The id is wrapped in a one-element list for the bulk lookup. An empty result makes
            // FirstOrDefault return null, which leads to a 404.
            var album = (await _albumDataAccess.GetSimpleByIdListAsync([id])).ToViewModels().FirstOrDefault();
            if (album == null) return NotFound();

            var origin = $"{Request.Scheme}://{Request.Host}";
            var imageUrl = $"{origin}/images/album/{album.Id}";
            var shareUrl = $"{origin}/share/album/{album.Id}";
            var redirectUrl = BuildRedirectUrl($"/releases/{album.Id}");

            // The album artist fills og:description, and the album name serves as both title and
            // heading.
            var html = $@"<!DOCTYPE html>
<html>
<head>
    <meta charset=""utf-8"" />
    <title>{WebUtility.HtmlEncode(album.Name)}</title>
    <meta property=""og:title"" content=""{WebUtility.HtmlEncode(album.Name)}"" />
    <meta property=""og:description"" content=""{WebUtility.HtmlEncode(album.AlbumArtist)}"" />
    <meta property=""og:image"" content=""{WebUtility.HtmlEncode(imageUrl)}"" />
    <meta property=""og:url"" content=""{WebUtility.HtmlEncode(shareUrl)}"" />
    <style>
{@"body { font-family: system-ui, sans-serif; background: #111; color: #eee; display: flex; align-items: center; justify-content: center; height: 100vh; margin: 0; }
.card { text-align: center; }
img { width: 200px; height: 200px; border-radius: 8px; object-fit: cover; }
h1 { font-size: 1.1rem; font-weight: 600; margin: 1rem 0; }
a.play { display: inline-block; padding: 0.6rem 1.4rem; background: #1db954; color: #fff; border-radius: 999px; text-decoration: none; font-weight: 600; }"}
    </style>
</head>
<body>
    <div class=""card"">
        <img src=""{WebUtility.HtmlEncode(imageUrl)}"" alt="""" />
        <h1>{WebUtility.HtmlEncode(album.Name)}</h1>
        <a class=""play"" href=""{WebUtility.HtmlEncode(redirectUrl)}"">View Album</a>
    </div>
</body>
</html>";

            return Content(html, "text/html");
        });
    }

    [Route("artist/{id}")]
    public Task<IActionResult> Artist(int id)
    {
        return ExecuteActionAsync(async () =>
        {
            // The lookup uses the same single-id pattern as the album page, so an unknown id also
            // ends in a 404.
            var artist = (await _artistDataAccess.GetSimpleByIdList([id])).ToViewModels().FirstOrDefault();
            if (artist == null) return NotFound();

            var origin = $"{Request.Scheme}://{Request.Host}";
            var imageUrl = $"{origin}/images/artist/{artist.Id}";
            var shareUrl = $"{origin}/share/artist/{artist.Id}";
            var redirectUrl = BuildRedirectUrl($"/artists/{artist.Id}");

            // The artist page has no og:description tag, only title, image and url.
            var html = $@"<!DOCTYPE html>
<html>
<head>
    <meta charset=""utf-8"" />
    <title>{WebUtility.HtmlEncode(artist.Name)}</title>
    <meta property=""og:title"" content=""{WebUtility.HtmlEncode(artist.Name)}"" />
    <meta property=""og:image"" content=""{WebUtility.HtmlEncode(imageUrl)}"" />
    <meta property=""og:url"" content=""{WebUtility.HtmlEncode(shareUrl)}"" />
    <style>
{@"body { font-family: system-ui, sans-serif; background: #111; color: #eee; display: flex; align-items: center; justify-content: center; height: 100vh; margin: 0; }
.card { text-align: center; }
img { width: 200px; height: 200px; border-radius: 8px; object-fit: cover; }
h1 { font-size: 1.1rem; font-weight: 600; margin: 1rem 0; }
a.play { display: inline-block; padding: 0.6rem 1.4rem; background: #1db954; color: #fff; border-radius: 999px; text-decoration: none; font-weight: 600; }"}
    </style>
</head>
<body>
    <div class=""card"">
        <img src=""{WebUtility.HtmlEncode(imageUrl)}"" alt="""" />
        <h1>{WebUtility.HtmlEncode(artist.Name)}</h1>
        <a class=""play"" href=""{WebUtility.HtmlEncode(redirectUrl)}"">View Artist</a>
    </div>
</body>
</html>";

            return Content(html, "text/html");
        });
    }

    /// <summary>
    /// Prefixes the app path with the caller-supplied webAppOrigin only when that value parses as
    /// an absolute http or https URI. Otherwise it returns the path as it is, leaving a relative
    /// link. For example, a value with an ftp scheme, or a relative value, yields just
    /// "/artists/5".
    /// </summary>
    private string BuildRedirectUrl(string path)
    {
        // A missing query parameter turns into an empty string here, which the first check treats
        // as absent.
        var webAppOrigin = Request.Query["webAppOrigin"].ToString();
        if (!string.IsNullOrEmpty(webAppOrigin)
            && Uri.TryCreate(webAppOrigin, UriKind.Absolute, out var originUri)
            && (originUri.Scheme == Uri.UriSchemeHttp || originUri.Scheme == Uri.UriSchemeHttps))
            return webAppOrigin + path;
        return path;
    }
}
