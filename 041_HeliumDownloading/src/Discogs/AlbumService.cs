/*
 * Searches the Discogs database for releases and turns each JSON result page into
 * PluginTrackSearchResult entries. Each public search picks a query form from its input (artist
 * and title, barcode or catalog number), builds a paged URL and hands it to SearchInternal, which
 * downloads, deserializes and filters the page. Download and parse failures come back as an empty
 * list rather than an exception. OriginalCatNo is state shared across calls: each public search
 * sets it before any download, and ParseResults reads it to keep only releases whose catalog
 * number matches the one searched for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;

namespace Helium.Downloading.Discogs
{
    public class AlbumService
    {
        /// <summary>
        /// Catalog number of a "cat:" or CatalogNumber-mode search, or empty for other searches;
        /// when it is non-empty, ParseResults drops results whose catalog number fails
        /// ShouldAddItemByCatNo.
        /// </summary>
        private string OriginalCatNo { get; set; }

        /// <summary>
        /// Perform a search using free-form strings (artist/album, bc:barcode or cat:catno).
        /// </summary>
        public async Task<List<PluginTrackSearchResult>> Search(string artist, string album, int page)
        {
            // Reset first so that a catalog filter left by an earlier search on this instance does
            // not apply to this artist/album or barcode query.
            OriginalCatNo = string.Empty;

            // Default to release search
            string baseUrl = DiscogsHelper.PrepareAndUrlEncode(
                "https://api.discogs.com/database/search?type=release&artist={0}&release_title={1}",
                artist,
                album);

            // Option to search by barcode: prefix with "bc:"
            if (artist.StartsWith("bc:"))
            {
                // Replace removes every "bc:" in the string, so "bc:12345" searches for "12345";
                // the album argument is not used in this mode.
                string barcode = artist.Replace("bc:", string.Empty);
                baseUrl = DiscogsHelper.PrepareAndUrlEncode(
                    "https://api.discogs.com/database/search?type=barcode&q={0}",
                    barcode);
            }
            // Option to search by catalog number: prefix with "cat:"
            else if (artist.StartsWith("cat:"))
            {
                string catno = artist.Replace("cat:", string.Empty);
                // Storing the catalog number turns on the catalog-number filter in ParseResults
                // for this search's results.
                OriginalCatNo = catno;
                baseUrl = DiscogsHelper.PrepareAndUrlEncode(
                    "https://api.discogs.com/database/search?type=catno&q={0}",
                    catno);
            }

            string url = DiscogsHelper.BuildUrlWithPage(baseUrl, page);
            // The page count is discarded here; callers reach other pages by calling again with
            // another page number.
            var (searchResults, totalPages) = await SearchInternal(url);

            return searchResults;
        }

        /// <summary>
        /// Perform search using structured track information (artist + title, barcode or catalog number).
        /// This version supports paging via <paramref name="page"/>.
        /// </summary>
        public async Task<List<PluginTrackSearchResult>> SearchByTrackInformation(string artist, string title, int page)
        {
            // Same query selection as Search, except the default release query sends the second
            // argument as the title parameter instead of release_title.
            OriginalCatNo = string.Empty;

            string baseUrl = DiscogsHelper.PrepareAndUrlEncode(
                "https://api.discogs.com/database/search?type=release&artist={0}&title={1}",
                artist,
                title);

            if (artist.StartsWith("bc:"))
            {
                string barcode = artist.Replace("bc:", string.Empty);
                baseUrl = DiscogsHelper.PrepareAndUrlEncode(
                    "https://api.discogs.com/database/search?type=barcode&q={0}",
                    barcode);
            }
            else if (artist.StartsWith("cat:"))
            {
                string catno = artist.Replace("cat:", string.Empty);
                OriginalCatNo = catno;
                baseUrl = DiscogsHelper.PrepareAndUrlEncode(
                    "https://api.discogs.com/database/search?type=catno&q={0}",
                    catno);
            }

            string url = DiscogsHelper.BuildUrlWithPage(baseUrl, page);
            var (searchResults, _) = await SearchInternal(url);
            return searchResults;
        }

        /// <summary>
        /// Search all result pages for the given track download payload.
        /// </summary>
        public async Task<List<PluginTrackSearchResult>> SearchByTrackInformationAllPages(TrackDownloadPayload payload)
        {
            // Only CatalogNumber mode turns on the catalog filter; barcode and artist/album modes
            // leave it empty.
            OriginalCatNo = payload.Mode == TrackDownloadMode.CatalogNumber ? payload.CatalogNumber : string.Empty;

            int page = 0;
            string url = BuildUrl(payload, page);

            // The first request also yields the total page count, which decides how many more
            // pages to fetch.
            var (searchResults, totalPages) = await SearchInternal(url);
            var searchInformationList = searchResults;

            // A failed first page reports -1 pages and a single-page answer reports 1, so both
            // skip the loop and return only the first page's results.
            if (totalPages > 1)
            {
                // Later pages are fetched one at a time and appended in order; with totalPages 3,
                // pages 1 and 2 follow page 0. A failing page adds an empty list, so the loop
                // carries on.
                for (page = page + 1; page < totalPages; page++)
                {
                    url = BuildUrl(payload, page);
                    var (pageResults, _) = await SearchInternal(url);
                    searchInformationList.AddRange(pageResults);
                }
            }

            return searchInformationList;
        }

        /// <summary>
        /// Chooses the query from payload.Mode; any mode other than Barcode or CatalogNumber
        /// searches by artist and by album, the album going in the title parameter.
        /// </summary>
        private string BuildUrl(TrackDownloadPayload payload, int page)
        {
            string baseUrl;
            switch (payload.Mode)
            {
                case TrackDownloadMode.Barcode:
                    baseUrl = DiscogsHelper.PrepareAndUrlEncode(
                        "https://api.discogs.com/database/search?type=barcode&q={0}",
                        payload.Barcode);
                    break;
                case TrackDownloadMode.CatalogNumber:
                    baseUrl = DiscogsHelper.PrepareAndUrlEncode(
                        "https://api.discogs.com/database/search?type=catno&q={0}",
                        payload.CatalogNumber);
                    break;
                default:
                    baseUrl = DiscogsHelper.PrepareAndUrlEncode(
                        "https://api.discogs.com/database/search?type=release&artist={0}&title={1}",
                        payload.Artist,
                        payload.Album);
                    break;
            }

            return DiscogsHelper.BuildUrlWithPage(baseUrl, page);
        }

        /// <summary>
        /// Downloads one result page and returns its filtered results with the page count from its
        /// pagination block; an empty download, a JSON error or any exception while parsing gives
        /// an empty list and -1 pages.
        /// </summary>
        private async Task<(List<PluginTrackSearchResult> Results, int TotalPages)> SearchInternal(string url)
        {
            var searchInformationList = new List<PluginTrackSearchResult>();
            string jsonContent = await GetJsonResponse(url);
            
            if (string.IsNullOrEmpty(jsonContent))
            {
                return (new List<PluginTrackSearchResult>(), -1);
            }

            try
            {
                var data = ParseContent(jsonContent);
                var parsedResults = ParseResults(data);
                return (parsedResults, data.Pagination.Pages);
            }
            catch
            {
                return (new List<PluginTrackSearchResult>(), -1);
            }
        }

        /// <summary>
        /// Any exception from the download is swallowed and reported as an empty string, which
        /// SearchInternal treats as no results.
        /// </summary>
        private async Task<string> GetJsonResponse(string url)
        {
            var request = new DiscogsWebRequest();
            try
            {
                return await request.DownloadDoc(url);
            }
            catch
            {
                return string.Empty;
            }
        }

        private AlbumResponse ParseContent(string json)
        {
            return JsonSerializer.Deserialize<AlbumResponse>(json, JsonSerializerOptions);
        }

        /// <summary>
        /// Keeps only results that have a master id and whose type is not "master" (ignoring case);
        /// when OriginalCatNo is set, a result must also pass ShouldAddItemByCatNo. Each kept
        /// result's Id is its API resource URL, while ResourceUrl is the web release page built
        /// from its numeric id.
        /// </summary>
        private List<PluginTrackSearchResult> ParseResults(AlbumResponse data)
        {
            List<PluginTrackSearchResult> searchInformationList = new List<PluginTrackSearchResult>();
            foreach (Result item in data.Results)
            {
                if (item.MasterId.HasValue)
                {
                    var catNo = item.Catno;
                    var releaseType = item.Type;
                    // Formats are joined with "/", so ["Vinyl", "LP"] becomes "Vinyl/LP"; genres,
                    // styles and barcodes are joined with ", ", and only the first label is kept.
                    var searchInformation = new PluginTrackSearchResult
                    {
                        Id = item.ResourceUrl,
                        Title = item.Title,
                        Format = item.Format == null ? string.Empty : string.Join("/", item.Format),
                        Label = item.Label.FirstOrDefault(),
                        CatalogNumber = catNo,
                        Year = item.Year,
                        Country = item.Country,
                        Genre = string.Join(", ", item.Genre),
                        Style = string.Join(", ", item.Style),
                        ThumbnailUrl = item.Thumb,
                        ResourceUrl = $"https://www.discogs.com/release/{item.Id}",
                        Barcode = string.Join(", ", item.Barcode)
                    };
            
                    // Entries of type "master" are skipped here even though they passed the
                    // MasterId check.
                    if (!releaseType.Equals("master", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (!string.IsNullOrEmpty(OriginalCatNo))
                        {
                            if (ShouldAddItemByCatNo(catNo))
                            {
                                searchInformationList.Add(searchInformation);
                            }
                        }
                        else
                        {
                            searchInformationList.Add(searchInformation);
                        }
                    }
                }
            }

            return searchInformationList;
        }

        /// <summary>
        /// Compares in up to three rounds, each ignoring case under current-culture rules: as
        /// given, then with all spaces removed, then with spaces and hyphens removed. For example
        /// "ABC-123" against "abc 123" fails the first two rounds and matches in the third as
        /// "ABC123" and "abc123".
        /// </summary>
        private bool ShouldAddItemByCatNo(string catalogNumber)
        {
            bool answer = false;
            if (catalogNumber.Equals(OriginalCatNo, StringComparison.CurrentCultureIgnoreCase))
            {
                answer = true;
            }
            else
            {
                string oldCatNo = OriginalCatNo.Replace(" ", string.Empty);
                string curCardNo = catalogNumber.Replace(" ", string.Empty);
                answer = oldCatNo.Equals(curCardNo, StringComparison.CurrentCultureIgnoreCase);
            }

            if (!answer)
            {
                string oldCatNo1 = OriginalCatNo.Replace(" ", string.Empty);
                string curCardNo1 = catalogNumber.Replace(" ", string.Empty);
                string s1 = oldCatNo1.Replace("-", string.Empty);
                string s2 = curCardNo1.Replace("-", string.Empty);
                answer = s1.Equals(s2, StringComparison.CurrentCultureIgnoreCase);
            }

            return answer;
        }

        /// <summary>
        /// Initialized when the instance is built, so ParseContent can use it; property names are
        /// matched ignoring case.
        /// </summary>
        private JsonSerializerOptions JsonSerializerOptions { get; set; } = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        };
    }
}
