/*
 * Searches MusicBrainz for releases that match a download payload and turns them into
 * search-result rows or downloaded cover images. Both public methods build the query with
 * GetSearchArgument. When that asks for filtering, they keep only releases whose first credited
 * artist matches the payload's artist, and fall back to the full result list if nothing is left.
 * They then prefer results scoring at least 80. GetTrackInformationSearch maps each kept release
 * to a PluginTrackSearchResult. GetReleasesForQuery looks each release up, resolves a cover URL
 * through GetPictureUrl, downloads it with GetPicture and hands every image to a callback.
 */
using Helium.Downloading;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Helpers;
using MetaBrainz.MusicBrainz;
using MetaBrainz.MusicBrainz.CoverArt;
using MetaBrainz.MusicBrainz.Interfaces.Entities;
using MetaBrainz.MusicBrainz.Interfaces.Searches;
using System.Linq;
using System.Text;

namespace Helium.Downloading.MusicBrainz;

/// <summary>
/// Holds no state: every member is static, and each search creates its own Query client.
/// </summary>
public class MusicBrainzAlbumService
{
    /// <summary>
    /// Returns one row per kept release, in the order MusicBrainz returned them; an empty search
    /// yields an empty list.
    /// </summary>
    public static async Task<List<PluginTrackSearchResult>> GetTrackInformationSearch(TrackDownloadPayload payload)
    {
        var query = new Query("helium", "1.0");
        // needs_filtering is false only when the query itself already restricts the artist.
        var (search_string, needs_filtering) = GetSearchArgument(payload);
        try
        {
            var results = await query.FindReleasesAsync(search_string);
            ISearchResult<IRelease>[] array_search_result;

            if (needs_filtering)
            {
                // The match is on the first artist credit only, ignoring case; releases with no
                // credit or no item are dropped.
                var releases = results.Results.Where(x => x.Item?.ArtistCredit?.FirstOrDefault()?.Artist?.Name?.ToLowerInvariant().Equals(payload.Artist, StringComparison.InvariantCultureIgnoreCase) ?? false).ToArray();

                array_search_result = releases ?? results.Results.ToArray();
            }
            else
            {
                array_search_result = results.Results.ToArray() ?? results.Results.ToArray();
            }

            // Falls back to the unfiltered list, so a strict artist filter never empties results
            // that the search did return.
            if (array_search_result.Length == 0)
            {
                array_search_result = results.Results.ToArray() ?? results.Results.ToArray();
            }

            // For example, scores 100, 85 and 60 keep the first two; if every score is below 80,
            // all results are kept.
            var items = array_search_result.Where(x => x.Score >= 80).ToArray();
            if (!items.Any())
            {
                items = array_search_result;
            }

            var ret = new List<PluginTrackSearchResult>();
            foreach (var item in items)
            {
                // A missing or empty first credit becomes "Unknown artist", so the title reads
                // "Unknown artist - <release title>".
                var artist = item.Item.ArtistCredit?.FirstOrDefault()?.Artist?.Name ?? "";
                if (string.IsNullOrEmpty(artist))
                {
                    artist = "Unknown artist";
                }

                var result = new PluginTrackSearchResult
                {
                    Id = item.Item.Id.ToString(),
                    Title = artist + " - " + item.Item.Title,
                    Score = item.Score,
                };

                if (string.IsNullOrEmpty(result.CatalogNumber) && item.Item.LabelInfo != null && item.Item.LabelInfo.Count > 0)
                {
                    result.CatalogNumber = item.Item.LabelInfo?[0]?.CatalogNumber;
                }

                if (string.IsNullOrEmpty(result.Label) && item.Item.LabelInfo != null && item.Item.LabelInfo.Count > 0)
                {
                    result.Label = item.Item.LabelInfo?[0]?.Label?.Name;
                }

                if (string.IsNullOrEmpty(result.Barcode))
                {
                    result.Barcode = item.Item.Barcode;
                }

                if (string.IsNullOrEmpty(result.Genre))
                {
                    // Takes the first genre's name, or an empty string when the release lists
                    // none.
                    result.Genre = item.Item.Genres != null && item.Item.Genres.Count > 0 ? item.Item.Genres?[0].Name : string.Empty;
                }
                if (string.IsNullOrEmpty(result.Country))
                {
                    result.Country = item.Item.Country;
                }
                if (string.IsNullOrEmpty(result.Format))
                {
                    // Takes the format of the first medium, or null when the Media list is
                    // empty.
                    result.Format = item.Item.Media?.FirstOrDefault()?.Format;
                }
                if (string.IsNullOrEmpty(result.Year))
                {
                    // A release without a date leaves Year null.
                    result.Year = item.Item.Date?.Year.ToString();
                }

                result.ResourceUrl = $"https://musicbrainz.org/release/{item.Item.Id}";
                var count = item.Item.CoverArtArchive?.Count;
                // Builds the 250-pixel front thumbnail address from the CoverArt default scheme,
                // server and port plus the release id, without checking that an image exists.
                result.ThumbnailUrl = $"{CoverArt.DefaultUrlScheme}://{CoverArt.DefaultServer}:{CoverArt.DefaultPort}/release/" + result.Id + "/front-250";
                ret.Add(result);
            }

            return ret;
        }
        catch
        {
            // Any failure, including a network error, goes to the caller, which reports it, rather
            // than being shown as no results.
            throw;
        }
    }

    /// <summary>
    /// Reports images through UpdateAction as they are found rather than returning them, so the
    /// callback may run several times, once for each release with a downloadable cover.
    /// </summary>
    public static async Task GetReleasesForQuery(TrackDownloadPayload payload, int albumId, Action<PluginImage> UpdateAction, CancellationToken ct)
    {
        var query = new Query("helium", "1.0");
        var (search_string, needs_filtering) = GetSearchArgument(payload);
        var results = await query.FindReleasesAsync(search_string, cancellationToken: ct);
        ISearchResult<IRelease>[] array_search_result;
        if (needs_filtering)
        {
            var releases = results.Results.Where(
                x => x.Item?.ArtistCredit?.FirstOrDefault()?.Artist?.Name?.ToLowerInvariant().Equals(payload.Artist,
                    StringComparison.InvariantCultureIgnoreCase) ?? false).ToArray();

            array_search_result = releases ?? results.Results.ToArray();
        }
        else
        {
            array_search_result = results.Results.ToArray() ?? results.Results.ToArray();
        }

        if (array_search_result.Length == 0)
        {
            array_search_result = results.Results.ToArray() ?? results.Results.ToArray();
        }

        var items = array_search_result.Where(x => x.Score >= 80).ToArray();
        if (!items.Any())
        {
            items = array_search_result;
        }

        foreach (var item in items)
        {
            // Cancellation is checked before each per-release lookup; the cover fetch and download
            // themselves do not receive the token.
            ct.ThrowIfCancellationRequested();
            var release = await query.LookupReleaseAsync(item.Item.Id, Include.Artists, ct);
            // Only releases whose cover-art count is above zero cost a cover-art fetch and
            // download.
            if (release.CoverArtArchive != null && release.CoverArtArchive.Count > 0)
            {
                var pic = await GetPicture(await GetPictureUrl(release));
                if (pic != null)
                {
                    // Every image is tagged with the caller's albumId, so the callback cannot tell
                    // which release it came from.
                    pic.Id = albumId;
                    UpdateAction(pic);
                }
            }
        }
    }

    /// <summary>
    /// Downloads the image at url into the plugin temp folder and returns a PluginImage pointing to
    /// that file.
    /// </summary>
    private static async Task<PluginImage?> GetPicture(string url)
    {
        try
        {
            if (!string.IsNullOrEmpty(url))
            {
                var ret = new PluginImage();

                if (!string.IsNullOrEmpty(url))
                {
                    // A fresh GUID name keeps concurrent downloads from overwriting each other;
                    // the .jpg extension is added whatever the actual format is.
                    var filename = Guid.NewGuid().ToString();
                    filename += ".jpg";
                    var p_file = Path.Combine(PluginPathHelper.TempPath, filename);
                    var http = new HttpClient
                    {
                        Timeout = TimeSpan.FromSeconds(10),
                    };
                    // The client has a 10-second timeout; a slow or failed request throws and ends
                    // up as a null result.
                    var request = await http.GetByteArrayAsync(url);
                    await File.WriteAllBytesAsync(p_file, request);
                    ret.Filename = p_file;
                    ret.FoundByPlugin = "MusicBrainz";
                    return ret;
                }
            }
        }
        catch (Exception)
        {
        }

        // Reached when url is empty or any step threw, including the file write.
        return null;
    }

    /// <summary>
    /// Returns the location of the first image typed exactly Front, otherwise the first typed
    /// exactly Back, otherwise an empty string.
    /// </summary>
    public static async Task<string> GetPictureUrl(IRelease release)
    {
        string url = string.Empty;

        try
        {
            var coverArtRelease = await new CoverArt().FetchReleaseAsync(release.Id);
            // The comparison is equality, so an image whose types combine Front with another flag
            // does not match here.
            var image = coverArtRelease.Images.FirstOrDefault(x => x.Types == CoverArtType.Front);
            if (image != null && image.Location != null)
            {
                url = image.Location.ToString();
            }

            if (string.IsNullOrEmpty(url))
            {
                image = coverArtRelease.Images.FirstOrDefault(x => x.Types == CoverArtType.Back);
                if (image != null && image.Location != null)
                {
                    url = image.Location.ToString();
                }
            }

            return url;
        }
        catch (Exception)
        {
            // Any failure in the cover-art fetch is reported as an empty URL, which GetPicture
            // then turns into null.
            return string.Empty;
        }
    }

    /// <summary>
    /// Turns the payload into a MusicBrainz query according to its Mode; a mode not handled below
    /// yields an empty query string.
    /// </summary>
    private static (string argument, bool needs_filtering) GetSearchArgument(TrackDownloadPayload payload)
    {
        var search_string = string.Empty;
        var sb = new StringBuilder();
        // Lower-cases and trims the album and drops one trailing '!', so "Hello World!" becomes
        // "hello world".
        var album = payload.Album.ToLowerInvariant().Trim();
        if (album.EndsWith('!'))
        {
            album = album.Substring(0, album.Length - 1);
        }
        var artist = payload.Artist.ToLowerInvariant().Trim();
        var barcode = payload.Barcode.Trim();
        var catalog_number = payload.CatalogNumber.Trim();
        bool needs_filtering = true;
        switch (payload.Mode)
        {
            case TrackDownloadMode.ArtistAlbum:
                // Search by Album name and artist name
                sb.Append(album);
                if (!string.IsNullOrEmpty(artist))
                {
                    // For example, album "hello" and artist "band" give: hello AND artist:"band".
                    sb.Append($" AND artist:\"{artist}\"");
                    needs_filtering = false;
                }
                search_string = sb.ToString();
                break;
            case TrackDownloadMode.Barcode:
                // Barcode and catalog-number searches leave needs_filtering true, so their results
                // are then narrowed by the payload's artist.
                search_string = "barcode:" + barcode;
                break;
            case TrackDownloadMode.CatalogNumber:
                // Spaces are removed before searching, so "AB 12 3" becomes catno:AB123.
                search_string = "catno:" + catalog_number.Replace(" ", "");
                break;
        }

        return (search_string, needs_filtering);
    }
}
