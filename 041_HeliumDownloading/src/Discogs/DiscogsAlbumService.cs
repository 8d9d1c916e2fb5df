/*
 * Queries the Discogs database API for releases and turns the JSON replies into
 * PluginTrackSearchResult lists. Each public search method picks a URL from its input (release id,
 * barcode, catalog number, or artist with album or title) and passes it to SearchInternal.
 * SearchInternal downloads through GetJsonResponse, deserializes an AlbumResponse and converts it
 * in ParseResults. OriginalCatNo is shared state: each public entry point sets it before
 * searching, and ParseResults reads it to keep only entries with a matching catalog number. The
 * release-id path skips the search and instead fills ExactMatches and PrimaryIndex, which callers
 * read afterwards through the public fields.
 */
using System.Net;
using System.Text.Json;
using BrateRix.Abstractions.Entities;
using DiscogsPlugin;
using DiscogsPlugin.Types;
using Helium.Abstractions.Interfaces;

namespace Helium.Downloading.Discogs;

public class DiscogsAlbumService
{
    /// <summary>
    /// Written through the out argument of DiscogsHelper.GetImageResult when a release is fetched
    /// by id.
    /// </summary>
    public int PrimaryIndex;
    private JsonSerializerOptions JsonSerializerOptions { get; set; } = new JsonSerializerOptions
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    /// <summary>
    /// Catalog number the current search asked for, or empty when the search is not by catalog
    /// number; a non-empty value makes ParseResults filter entries against it.
    /// </summary>
    private string OriginalCatNo { get; set; }
    
    /// <summary>
    /// Image match entries for the last release fetched by id; cleared at the start of each such
    /// fetch.
    /// </summary>
    public List<IntermediaImageMatchInfoClass> ExactMatches = new List<IntermediaImageMatchInfoClass>();
    public PluginAlbum ExactAlbumResponse;

    private readonly IImLog _log;

    public DiscogsAlbumService(IImLog log)
    {
        _log = log;
    }
    
    /// <summary>
    /// Reads a prefix on artist to choose the query. "id:" fetches one release directly and returns
    /// at most one exact result. "bc:" searches by barcode, and "cat:" searches by catalog number
    /// and turns on catalog filtering. Anything else searches by artist and release_title. Only the
    /// requested page is fetched, and the page count from SearchInternal is dropped.
    /// </summary>
    public async Task<List<PluginTrackSearchResult>> Search(string artist, string album, int page)
    {
        // Cleared first so a catalog filter from an earlier search does not carry over into this
        // one.
        OriginalCatNo = string.Empty;
        string url = DiscogsHelper.PrepareAndUrlEncode(
            "https://api.discogs.com/database/search?type=release&artist={0}&release_title={1}", artist, album);

        if (artist.StartsWith("id:"))
        {
            return await DownloadReleaseById(artist.Replace("id:", string.Empty));
        }
        
        if (artist.StartsWith("bc:"))
        {
            string barcode = artist.Replace("bc:", string.Empty);

            url = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=barcode&q={0}",
                barcode);
        }
        else if (artist.StartsWith("cat:"))
        {
            string catno = artist.Replace("cat:", string.Empty);
            OriginalCatNo = catno;

            url = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=catno&q={0}",
                catno);
        }

        string searchUrl = DiscogsHelper.BuildUrlWithPage(url, page);

        (List<PluginTrackSearchResult> results, int _) = await SearchInternal(searchUrl);
        return results;
    }

    /// <summary>
    /// Fetches a single release record rather than a search page. A failed download or an empty
    /// body gives an empty list; otherwise one result marked Exact is returned, whose Id is the
    /// release's resource URL.
    /// </summary>
    private async Task<List<PluginTrackSearchResult>> DownloadReleaseById(string releaseId)
    {
        // Reset before the download so an empty or failed fetch leaves no matches from a previous
        // release behind.
        ExactMatches.Clear();
        ExactAlbumResponse = null;
        
        List<PluginTrackSearchResult> searchInformationList = [];
        string url = $"https://api.discogs.com/releases/{releaseId}";

        string content;
        try
        {
            content = await DiscogsWebRequest.DownloadDoc(url, null);
        }
        catch
        {
            content = string.Empty;
        }
        
        if (string.IsNullOrEmpty(content))
        {
            return [];
        }
        
        TrackResponse? response = JsonSerializer.Deserialize<TrackResponse>(content, JsonSerializerOptions);
        // Format joins each format's name with its descriptions; a format named Vinyl with
        // descriptions LP and Album gives "Vinyl/LP/Album". A year of zero or less becomes empty.
        PluginTrackSearchResult result = new PluginTrackSearchResult()
        {
            Title = response.title,
            Format = response.formats == null ? string.Empty : string.Join("/", response.formats.SelectMany(f => new[] { f.Name }.Concat(f.Descriptions ?? []))),
            Label = response.labels?.FirstOrDefault()?.name,
            Year = response.year > 0 ? response.year.ToString() : string.Empty,
            Id = response.resource_url,
            Details = "Exact match",
            Exact = true
        };
        
        searchInformationList.Add(result);
        // GetImageResult also assigns PrimaryIndex through its out argument.
        ExactMatches = DiscogsHelper.GetImageResult(response.images, response.resource_url, out PrimaryIndex);

        return searchInformationList;
    }

    /// <summary>
    /// Same prefix handling as Search, except there is no "id:" shortcut and the plain query uses
    /// the title parameter instead of release_title.
    /// </summary>
    public async Task<List<PluginTrackSearchResult>> SearchByTrackInformation(string artist, string title, int page)
    {
        OriginalCatNo = string.Empty;
        
        string url = DiscogsHelper.PrepareAndUrlEncode(
            "https://api.discogs.com/database/search?type=release&artist={0}&title={1}", artist, title);

        if (artist.StartsWith("bc:"))
        {
            string barcode = artist.Replace("bc:", string.Empty);

            url = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=barcode&q={0}",
                barcode);
        }
        else if (artist.StartsWith("cat:"))
        {
            string catno = artist.Replace("cat:", string.Empty);
            OriginalCatNo = catno;

            url = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=catno&q={0}",
                catno);
        }

        string searchUrl = DiscogsHelper.BuildUrlWithPage(url, page);

        (List<PluginTrackSearchResult> results, int _) = await SearchInternal(searchUrl);
        return results;
    }

    /// <summary>
    /// Runs the payload's search across several pages and merges the results, then drops results
    /// whose format matches a filter word.
    /// </summary>
    public async Task<List<PluginTrackSearchResult>> SearchByTrackInformationAllPages(
        TrackDownloadPayload payload,
        IEnumerable<string> filter,
        bool simpleSearch)
    {
        OriginalCatNo = payload.Mode == TrackDownloadMode.CatalogNumber
            ? payload.CatalogNumber
            : string.Empty;
        
        int page = 0;
        string url = BuildUrl(payload, page, simpleSearch);

        (List<PluginTrackSearchResult> searchInformationList, int totalPages) = await SearchInternal(url);
        // At most ten pages are read. With 25 reported pages the cap gives 10, so page 0 above and
        // pages 1 to 9 in the loop are requested. A failed first request reports -1 pages, so the
        // loop is skipped.
        if (totalPages > 10)
        {
            totalPages = 10;   
        }
        
        if (totalPages > 1)
        {
            // The pre-increment makes the first pass request page 1, since page 0 was already
            // fetched.
            while (++page < totalPages)
            {
                url = BuildUrl(payload, page, simpleSearch);
                (List<PluginTrackSearchResult> moreResults, _) = await SearchInternal(url);
                searchInformationList.AddRange(moreResults);
            }
        }

        // A null or empty filter returns every merged result unfiltered.
        if (filter != null && filter.Any())
        {
            return FilterResult(searchInformationList, filter);
        }
        
        return searchInformationList;
    }

    /// <summary>
    /// Keeps an item only when its Format contains none of the non-blank filter words, compared
    /// ignoring case. For the filter ["cassette"], an item with Format "Cassette/Album" is dropped.
    /// Blank words are skipped, so a filter of only blanks keeps every item.
    /// </summary>
    private static List<PluginTrackSearchResult> FilterResult(
        List<PluginTrackSearchResult> source,
        IEnumerable<string> filter)
    {
        List<PluginTrackSearchResult> result = [];
        foreach (PluginTrackSearchResult item in source)
        {
            bool shouldAdd = true;
            foreach (string x in filter)
            {
                if (!string.IsNullOrWhiteSpace(x))
                {
                    if (item.Format.Contains(x, StringComparison.InvariantCultureIgnoreCase))
                    {
                        shouldAdd = false;
                        break;
                    }
                }
            }
            
            if (shouldAdd)
            {
                result.Add(item);
            }
        }
        
        return result;
    }

    /// <summary>
    /// Builds the page URL from the payload mode. Barcode and catalog number modes query by that
    /// value alone; other modes query by artist and album.
    /// </summary>
    private static string BuildUrl(TrackDownloadPayload payload, int page, bool simpleSearch = false)
    {
        string url;
        switch (payload.Mode)
        {
            case TrackDownloadMode.Barcode:
                url = DiscogsHelper.PrepareAndUrlEncode(
                    "https://api.discogs.com/database/search?type=barcode&q={0}", payload.Barcode);
                break;
            case TrackDownloadMode.CatalogNumber:
                url = DiscogsHelper.PrepareAndUrlEncode(
                    "https://api.discogs.com/database/search?type=catno&q={0}", payload.CatalogNumber);
                break;
            default:
                // An artist containing '!', or a simple search, switches to one free-text query.
                // Artist "Wham!" with album "Make It Big" becomes q "Wham - Make It Big", with
                // every '!' removed from both parts.
                if (payload.Artist.Contains('!') || simpleSearch)
                {
                    string fallbackClean = payload.Artist + " - " + payload.Album;
                    fallbackClean = fallbackClean.Replace("!", string.Empty);
                    url = DiscogsHelper.PrepareAndUrlEncode(
                        "https://api.discogs.com/database/search?type=release&q={0}", fallbackClean);
                }
                else
                {
                    url = DiscogsHelper.PrepareAndUrlEncode(
                        "https://api.discogs.com/database/search?type=release&artist={0}&title={1}", payload.Artist, payload.Album);
                }

                break;
        }

        return DiscogsHelper.BuildUrlWithPage(url, page);
    }

    /// <summary>
    /// Returns the converted results and the reported page count. It returns an empty list with -1
    /// when the download gave nothing, or when anything in parsing or conversion threw.
    /// </summary>
    private async Task<(List<PluginTrackSearchResult>, int)> SearchInternal(string url)
    {
        string content = await GetJsonResponse(url);
        
        if (string.IsNullOrEmpty(content))
        {
            return (new List<PluginTrackSearchResult>(), -1);
        }

        try
        {
            AlbumResponse? data = ParseContent(content);
            return (ParseResults(data), data.Pagination.Pages);
        }
        catch
        {
            return (new List<PluginTrackSearchResult>(), -1);
        }
    }

    /// <summary>
    /// Any exception from the download, web error or not, becomes an empty string, which
    /// SearchInternal treats as no results.
    /// </summary>
    private static async Task<string> GetJsonResponse(string url)
    {
        try
        {
            return await DiscogsWebRequest.DownloadDoc(url, null);
        }
        catch (Exception e)
        {
            if (e is WebException x)
            {
                if (x.Response is not HttpWebResponse response)
                {
                    return string.Empty;
                }

                HttpStatusCode statusCode = response.StatusCode;
            }
            
            return string.Empty;
        }
    }

    private AlbumResponse? ParseContent(string json)
    {
        return JsonSerializer.Deserialize<AlbumResponse>(json, JsonSerializerOptions);
    }

    /// <summary>
    /// Converts each search entry, skipping entries without a MasterId and entries whose Type is
    /// master (ignoring case). When OriginalCatNo is set, an entry is kept if its catalog number
    /// matches it, or if the reply held exactly one entry.
    /// </summary>
    private List<PluginTrackSearchResult> ParseResults(AlbumResponse data)
    {
        List<PluginTrackSearchResult> results = [];
        foreach (Result result in data.Results)
        {
            if (!result.MasterId.HasValue)
            {
                continue;
            }
            
            string catalogNumber = result.Catno;
            string type = result.Type;
            // ResourceUrl points at the public release page built from the entry id, while Id
            // keeps the API resource URL.
            PluginTrackSearchResult searchInformation = new PluginTrackSearchResult
            {
                Id = result.ResourceUrl,
                Title = result.Title,
                Format = result.Format == null ? string.Empty : string.Join("/", result.Format),
                Label = result.Label.FirstOrDefault(),
                CatalogNumber = catalogNumber,
                Year = result.Year,
                Country = result.Country,
                Genre = string.Join(", ", result.Genre),
                Style = string.Join(", ", result.Style),
                ThumbnailUrl = result.Thumb,
                ResourceUrl = $"https://www.discogs.com/release/{result.Id}",
                Barcode = string.Join(", ", result.Barcode)
            };

            if (type.Equals("master", StringComparison.CurrentCultureIgnoreCase))
            {
                continue;
            }
            
            if (!string.IsNullOrEmpty(OriginalCatNo))
            {
                if (ShouldAddItemByCatNo(catalogNumber))
                {
                    results.Add(searchInformation);
                }
                else if (data.Results.Length == 1)
                {
                    results.Add(searchInformation);
                }
            }
            else
            {
                results.Add(searchInformation);
            }
        }

        return results;
    }

    /// <summary>
    /// Compares catalog numbers in three increasingly loose steps, ignoring case each time: as
    /// given, then with spaces removed, then with spaces and hyphens removed. For example, "ABC
    /// 123" against "abc-123" fails the first two steps and matches on the third as "ABC123" and
    /// "abc123".
    /// </summary>
    private bool ShouldAddItemByCatNo(string catalogNumber)
    {
        bool shouldAdd;
        if (catalogNumber.Equals(OriginalCatNo, StringComparison.CurrentCultureIgnoreCase))
        {
            shouldAdd = true;
        }
        else
        {
            string clean = OriginalCatNo.Replace(" ", string.Empty);
            string clean2 = catalogNumber.Replace(" ", string.Empty);
            shouldAdd = clean.Equals(clean2, StringComparison.CurrentCultureIgnoreCase);
        }

        if (!shouldAdd)
        {
            string clean = OriginalCatNo.Replace(" ", string.Empty);
            string clean2 = catalogNumber.Replace(" ", string.Empty);

            clean = clean.Replace("-", string.Empty);
            clean2 = clean2.Replace("-", string.Empty);

            shouldAdd = clean.Equals(clean2, StringComparison.CurrentCultureIgnoreCase);
        }

        return shouldAdd;
    }
}
