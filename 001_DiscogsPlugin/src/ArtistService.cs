/*
 * Looks up artists on Discogs. Search runs an artist-type query; when one result's title equals
 * the requested name and it has a real cover image, only that result is returned, otherwise all
 * results are. GetArtist takes the first search result's resource URL and passes it to
 * GetArtistInformationFromURL. That method downloads the artist details, normalizes names with
 * FixArtist, collects aliases, members and groups, and saves one picture to the temp folder. When
 * the search finds nothing, GetArtist returns an empty PluginArtist.
 */
using BrateRix.Abstractions.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace DiscogsPlugin
{
    public class ArtistService
    {
        public async Task<List<PluginTrackSearchResult>> Search(string artist, int page)
        {
            List<PluginTrackSearchResult> searchInformationList = new();
            List<DiscogsSearchResult> resList = new();
            int primaryMatch = -1;
            // The query uses the normalized name, but the exact-match check below compares titles
            // with the raw artist argument.
            string newArtist = DiscogsHelper.FixArtist(artist);
            string url = DiscogsHelper.BuildUrlWithPage(DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=artist&q={0}", newArtist), page);
            var webRequest = new DiscogsWebRequest();
            var content = string.Empty;
            try
            {
                content = await webRequest.DownloadDoc(url);
            }
            catch
            {
            }
            if (string.IsNullOrEmpty(content))
            {
                return new List<PluginTrackSearchResult>();
            }
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };
            // This deserialization is not wrapped in a try, so malformed JSON throws to the
            // caller.
            Types.ArtistResponse response = JsonSerializer.Deserialize<Types.ArtistResponse>(content, options);
            foreach (Types.ArtistResult entry in response.results)
            {
                // An entry whose cover image is the "spacer.gif" placeholder cannot become the
                // primary match.
                bool isSpacer = entry.cover_image.EndsWith("spacer.gif", StringComparison.CurrentCultureIgnoreCase);
                if (string.Equals(entry.title, artist, StringComparison.CurrentCultureIgnoreCase) && !isSpacer)
                {
                    // Later exact matches overwrite earlier ones, so the last qualifying entry
                    // wins.
                    primaryMatch = resList.Count;
                }
                resList.Add(new DiscogsSearchResult()
                {
                    Title = entry.title,
                    URI = entry.resource_url
                });
            }
            if (primaryMatch >= 0)
            {
                DiscogsSearchResult item = resList[primaryMatch];
                PluginTrackSearchResult result = DiscogsSearchResultToSearchInformation(item);
                searchInformationList.Add(result);
            }
            else
            {
                foreach (DiscogsSearchResult item in resList)
                {
                    PluginTrackSearchResult result = DiscogsSearchResultToSearchInformation(item);
                    searchInformationList.Add(result);
                }
            }
            return searchInformationList;
        }
        /// <summary>
        /// The search result's Summary becomes Details and its resource URL becomes the Id used
        /// later by GetArtistInformationFromURL.
        /// </summary>
        private PluginTrackSearchResult DiscogsSearchResultToSearchInformation(DiscogsSearchResult item)
        {
            return new PluginTrackSearchResult()
            {
                Title = item.Title,
                Id = item.URI,
                Details = item.Summary
            };
        }
        public async Task<PluginArtist> GetArtist(string artist, int page)
        {
            PluginArtist res = new PluginArtist();
            List<PluginTrackSearchResult> items = await Search(artist, page);
            if (items.Count > 0)
            {
                // With an exact match the list holds only that entry; otherwise the first search
                // result is used.
                res = await GetArtistInformationFromURL(items[0].Id);
            }
            return res;
        }
        public async Task<PluginArtist> GetArtistInformationFromURL(string url)
        {
            PluginArtist res = new PluginArtist();
            // Unlike Search, download or parse failures here are not caught and reach the caller.
            string content = await DiscogsHelper.DownloadDoc(url, true);
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };
            Types.ArtistDetailsResponse response = JsonSerializer.Deserialize<Types.ArtistDetailsResponse>(content, options);
            // CRLF, lone CR and lone LF are each replaced by one "<br/>", so "a\r\nb" becomes
            // "a<br/>b".
            res.Biography = System.Text.RegularExpressions.Regex.Replace(response.profile, @"\r\n?|\n", "<br/>"); // Fix biography line breaks
            res.Name = DiscogsHelper.FixArtist(response.name);
            res.BornName = DiscogsHelper.FixArtist(response.realname);
            res.Akas = GetAkas(response);
            res.GroupMembers = GetMembers(response);
            res.MemberOf = GetMemberOf(response);
            if (response.urls != null)
            {
                // An empty urls list leaves the URL empty.
                res.ArtistUrl = response.urls.FirstOrDefault() ?? string.Empty;
            }
            else
            {
                res.ArtistUrl = string.Empty;
            }
            res.ImageName = await GetArtistPicture(response);
            return res;
        }
        /// <summary>
        /// A missing aliases list gives an empty list, and names that FixArtist reduces to empty
        /// are dropped; GetMembers and GetMemberOf follow the same pattern for members and groups.
        /// </summary>
        private List<string> GetAkas(Types.ArtistDetailsResponse response)
        {
            List<string> res = new List<string>();
            if (response.aliases != null)
            {
                foreach (Types.Alias entry in response.aliases)
                {
                    string aka = DiscogsHelper.FixArtist(entry.name);
                    if (!string.IsNullOrEmpty(aka))
                    {
                        res.Add(aka);
                    }
                }
            }
            return res;
        }
        private List<string> GetMembers(Types.ArtistDetailsResponse response)
        {
            List<string> res = new List<string>();
            if (response.members != null)
            {
                foreach (Types.Member entry in response.members)
                {
                    string aka = DiscogsHelper.FixArtist(entry.name);
                    if (!string.IsNullOrEmpty(aka))
                    {
                        res.Add(aka);
                    }
                }
            }
            return res;
        }
        private List<string> GetMemberOf(Types.ArtistDetailsResponse response)
        {
            List<string> res = new List<string>();
            if (response.groups != null)
            {
                foreach (Types.Group entry in response.groups)
                {
                    string aka = DiscogsHelper.FixArtist(entry.name);
                    if (!string.IsNullOrEmpty(aka))
                    {
                        res.Add(aka);
                    }
                }
            }
            return res;
        }
        private async Task<string> DownloadPicture(string uri)
        {
            // The picture is saved in the temp folder under the URI's file name, so two downloads
            // with the same name write the same file.
            string pictureFile = Path.GetTempPath() + Path.GetFileName(uri);
            var webRequest = new DiscogsWebRequest();
            bool download_result = await webRequest.DownloadPicture(uri, pictureFile);
            // Returns the local file path on success and an empty string when the download reports
            // failure.
            return download_result ? pictureFile : string.Empty;
        }
        /// <summary>
        /// Prefers the image typed "primary" (the last one if there are several); otherwise it
        /// picks the largest by width times height and downloads it, returning its local path.
        /// </summary>
        private async Task<string> GetArtistPicture(Types.ArtistDetailsResponse response)
        {
            List<DiscogsImgHelper> searchInformationList = new List<DiscogsImgHelper>();
            int hitIndex = -1;
            if (response.images != null)
            {
                foreach (Types.Image entry in response.images)
                {
                    int width = entry.width;
                    int height = entry.height;
                    if (entry.type.Equals("primary", StringComparison.CurrentCultureIgnoreCase))
                    {
                        hitIndex = searchInformationList.Count;
                    }
                    searchInformationList.Add(new DiscogsImgHelper()
                    {
                        Size = width * height,
                        SourceURL = entry.uri
                    });
                }
                if (hitIndex >= 0)
                {
                    return await DownloadPicture(searchInformationList[hitIndex].SourceURL);
                }
                else
                {
                    // Find biggest picture
                    int size = -1;
                    int index = 0;
                    foreach (DiscogsImgHelper entry in searchInformationList)
                    {
                        if (entry.Size > size)
                        {
                            hitIndex = index;
                            size = entry.Size;
                        }
                        index++;
                    }
                    if (hitIndex >= 0)
                    {
                        return await DownloadPicture(searchInformationList[hitIndex].SourceURL);
                    }
                }
            }
            // No images, or a null images list, gives an empty string.
            return string.Empty;
        }
    }
}
