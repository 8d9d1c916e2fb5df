/*
 * Searches Discogs releases and turns the JSON results into PluginTrackSearchResult items. Search
 * queries by artist and album title, and SearchByTrackInformation queries by artist and track
 * title, falling back to a second query when the first finds nothing. In both methods an artist
 * starting with "bc:" switches to a barcode search and one starting with "cat:" switches to a
 * catalog-number search. Both public methods reset OriginalCatNo before calling searchInternal,
 * which downloads and parses the response, drops "master" entries and, after a "cat:" query, keeps
 * only releases whose catalog number matches.
 */
using BrateRix.Abstractions.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace DiscogsPlugin
{
    public class AlbumService
    {
        /// <summary>
        /// Catalog number taken from a "cat:" query; searchInternal filters on it, and an empty
        /// value means no filtering.
        /// </summary>
        private string OriginalCatNo { get; set; }
        public async Task<List<PluginTrackSearchResult>> Search(string artist, string album, int page)
        {
            // Search for an album on the specified artist and album name
            OriginalCatNo = string.Empty;
            // The artist/title URL is the default; the prefix checks below replace it, and for
            // prefixed queries the album argument is ignored.
            string url = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=release&artist={0}&release_title={1}", artist, album);
            if (artist.StartsWith("bc:"))
            {
                // Replace removes every "bc:" in the string, not only the leading one.
                string barcode = artist.Replace("bc:", string.Empty);
                url = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=barcode&q={0}", barcode);
            }
            else if (artist.StartsWith("cat:"))
            {
                string catNo = artist.Replace("cat:", string.Empty);
                OriginalCatNo = catNo;
                url = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=catno&q={0}", catNo);
            }
            // Page is zero-based here: BuildUrlWithPage adds nothing for 0 and asks the API for
            // page + 1 otherwise.
            string uri = DiscogsHelper.BuildUrlWithPage(url, page);
            return await searchInternal(uri);
        }
        public async Task<List<PluginTrackSearchResult>> SearchByTrackInformation(string artist, string title, int page)
        {
            OriginalCatNo = string.Empty;
            // Artist and title go into a single title parameter joined by a hyphen, e.g.
            // "Queen-Bohemian+Rhapsody" after encoding.
            string url = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?title={0}-{1}&type=release", artist, title);
            if (artist.StartsWith("bc:"))
            {
                string barcode = artist.Replace("bc:", string.Empty);
                url = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=barcode&q={0}", barcode);
            }
            else if (artist.StartsWith("cat:"))
            {
                string catNo = artist.Replace("cat:", string.Empty);
                OriginalCatNo = catNo;
                url = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=catno&q={0}", catNo);
            }
            string uri = DiscogsHelper.BuildUrlWithPage(url, page);
            List<PluginTrackSearchResult> result = await searchInternal(uri);
            // When the first query yields nothing, including when the catalog filter removed every
            // hit, a second query with separate artist and title fields is tried on the same page;
            // OriginalCatNo still applies to it.
            if (result.Count == 0)
            {
                url = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=release&artist={0}&title={1}", artist, title);
                uri = DiscogsHelper.BuildUrlWithPage(url, page);
                result = await searchInternal(uri);
            }
            return result;
        }
        /// <summary>
        /// Returns an empty list when the download throws, when the body is empty, or when parsing
        /// or mapping throws; otherwise it returns the mapped non-master results.
        /// </summary>
        private async Task<List<PluginTrackSearchResult>> searchInternal(string url)
        {
            List<PluginTrackSearchResult> searchInformationList = new List<PluginTrackSearchResult>();
            var webRequest = new DiscogsWebRequest();
            var content = string.Empty;
            try
            {
                // Any exception is caught here; a non-WebException leaves content empty, so the
                // empty check below still returns an empty list.
                content = await webRequest.DownloadDoc(url);
            }
            catch (Exception ex)
            {
                if (ex is System.Net.WebException webEx)
                {
                    // The status code is read but not used; it is null when the WebException carries
                    // no response.
                    System.Net.HttpStatusCode? statusCode = (webEx.Response as System.Net.HttpWebResponse)?.StatusCode;
                    return searchInformationList; // return an empty list.
                }
            }
            if (string.IsNullOrEmpty(content))
            {
                return new List<PluginTrackSearchResult>();
            }
            try
            {
                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                };
                Types.AlbumResponse response = JsonSerializer.Deserialize<Types.AlbumResponse>(content, options);
                foreach (var res in response.Results)
                {
                    var catNumber = res.Catno;
                    var type = res.Type;
                    PluginTrackSearchResult item = new PluginTrackSearchResult()
                    {
                        Id = res.ResourceUrl,
                        Title = res.Title,
                        Format = string.Join("/", res.Format),
                        Label = res.Label.FirstOrDefault(),
                        CatalogNumber = catNumber,
                        Year = res.Year
                    };
                    // Master entries are skipped, so only release-type results reach the list.
                    if (!type.Equals("master", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (!string.IsNullOrEmpty(OriginalCatNo))
                        {
                            bool eq = false;
                            // Matching tries three levels in turn: exact (case-insensitive), then
                            // with spaces removed, then with spaces and hyphens removed. For
                            // example, "ABC-123" against "abc 123" fails the first two and matches
                            // the third as "ABC123" against "abc123".
                            if (catNumber.Equals(OriginalCatNo, StringComparison.CurrentCultureIgnoreCase))
                            {
                                eq = true;
                            }
                            else
                            {
                                string newOriginalCatNo = OriginalCatNo.Replace(" ", string.Empty);
                                string newCatNo = catNumber.Replace(" ", string.Empty);
                                eq = newOriginalCatNo.Equals(newCatNo, StringComparison.CurrentCultureIgnoreCase);
                            }
                            if (!eq)
                            {
                                // Try a different trick - remove spaces AND dashes / hyphens
                                string newOriginalCatNo = OriginalCatNo.Replace(" ", string.Empty);
                                string newCatNo = catNumber.Replace(" ", string.Empty);
                                string newOriginalCatNoTemp = newOriginalCatNo.Replace("-", string.Empty);
                                newCatNo = newCatNo.Replace("-", string.Empty);
                                eq = newOriginalCatNoTemp.Equals(newCatNo, StringComparison.CurrentCultureIgnoreCase);
                            }
                            if (eq)
                            {
                                searchInformationList.Add(item);
                            }
                        }
                        else
                        {
                            searchInformationList.Add(item);
                        }
                    }
                }
                return searchInformationList;
            }
            catch
            {
                // Any exception while deserializing or mapping discards the items collected so
                // far.
                return new List<PluginTrackSearchResult>();
            }
        }
    }
}
