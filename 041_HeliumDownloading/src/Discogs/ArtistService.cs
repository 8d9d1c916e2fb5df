/*
 * Looks up artists in the Discogs database and loads one artist's details, including a downloaded
 * picture, into a PluginArtist. Search and GetArtists run a paged name search: Search narrows a
 * page to one exact title match when there is one, while GetArtists flags exact matches and takes
 * each artist's id from its resource URL. GetArtist chains Search with GetArtistInformationFromURL
 * on the first result, and DownloadArtistById does the same for a known id, keeping the outcome in
 * ExactArtistResponse. Loading details turns line breaks in the profile into HTML breaks, cleans
 * names through DiscogsHelper.FixArtist and saves the chosen image to the temp folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using BrateRix.Abstractions.Entities;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Helium.Downloading.Discogs;
using DiscogsPlugin;
using DiscogsPlugin.Types;
using Helium.Abstractions.Interfaces;

namespace Helium.Downloading.Discogs
{
    public class DiscogsArtistService
    {
        private readonly IImLog _log;

        public DiscogsArtistService(IImLog log)
        {
            _log = log;
        }

        /// <summary>
        /// Download errors are swallowed and an empty body returns an empty list. Each result's Id
        /// is its resource URL, so it can be passed straight to GetArtistInformationFromURL.
        /// </summary>
        public async Task<List<PluginTrackSearchResult>> Search(string artist, int page)
        {
            List<PluginTrackSearchResult> searchInformationList = new List<PluginTrackSearchResult>();
            List<DiscogsSearchResult> resList = new List<DiscogsSearchResult>();
            int primaryMatch = -1;
            string fixedArtist = DiscogsHelper.FixArtist(artist);
            string initialUrl = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=artist&q={0}", fixedArtist);
            string url = DiscogsHelper.BuildUrlWithPage(initialUrl, page);

            DiscogsWebRequest request = new DiscogsWebRequest();
            string content = string.Empty;
            try
            {
                content = await request.DownloadDoc(url);
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(content))
            {
                return new List<PluginTrackSearchResult>();
            }

            JsonSerializerOptions jsOption = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            };

            ArtistResponse artistResponse = JsonSerializer.Deserialize<ArtistResponse>(content, jsOption);
            foreach (var item in artistResponse.results)
            {
                // A result counts as the exact match only if its title equals the query as given
                // (not the FixArtist form), ignoring case, and its cover image is not a
                // "spacer.gif" placeholder; when several qualify, the last one wins because
                // primaryMatch is overwritten.
                bool isKnownGif = item.cover_image.EndsWith("spacer.gif", System.StringComparison.CurrentCultureIgnoreCase);
                if (string.Equals(item.title, artist, System.StringComparison.CurrentCultureIgnoreCase) && !isKnownGif)
                {
                    primaryMatch = resList.Count;
                }

                DiscogsSearchResult dsr = new DiscogsSearchResult
                {
                    Title = item.title,
                    URI = item.resource_url,
                };
                resList.Add(dsr);
            }

            // With an exact match only that one result is returned; otherwise every result on the
            // page is returned in response order.
            if (primaryMatch >= 0)
            {
                DiscogsSearchResult item = resList[primaryMatch];
                PluginTrackSearchResult searchInformation = DiscogsSearchResultToSearchInformation(item);
                searchInformationList.Add(searchInformation);
            }
            else
            {
                foreach (DiscogsSearchResult discogsSearchResult in resList)
                {
                    PluginTrackSearchResult searchInformation = DiscogsSearchResultToSearchInformation(discogsSearchResult);
                    searchInformationList.Add(searchInformation);
                }
            }

            return searchInformationList;
        }

        /// <summary>
        /// The artist that DownloadArtistById found last; null when that download came back empty.
        /// </summary>
        public PluginArtist ExactArtistResponse { get; private set; }

        /// <summary>
        /// The artists a name search finds on one page, each with its Discogs id, its thumbnail and whether its
        /// name is the query (ignoring case); with takeFirstMatch only the first exact match is kept when there is
        /// one.
        /// </summary>
        public async Task<List<PluginTrackSearchResult>> GetArtists(string artist, int page, bool takeFirstMatch)
        {
            string initialUrl = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=artist&q={0}", DiscogsHelper.FixArtist(artist));
            string content = string.Empty;
            try
            {
                content = await new DiscogsWebRequest().DownloadDoc(DiscogsHelper.BuildUrlWithPage(initialUrl, page));
            }
            catch
            {
            }

            var results = new List<PluginTrackSearchResult>();
            if (string.IsNullOrEmpty(content))
            {
                return results;
            }

            var jsOption = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
            ArtistResponse artistResponse = JsonSerializer.Deserialize<ArtistResponse>(content, jsOption);
            // A missing results array is treated as empty, so a body that deserializes to null
            // still gives an empty list.
            foreach (var item in artistResponse?.results ?? new ArtistResult[0])
            {
                // Id is the last path segment of the resource URL after trailing slashes are
                // trimmed, so ".../artists/12345/" gives "12345"; a null URL gives an empty id.
                // Exact compares the title with the query as given, ignoring case.
                results.Add(new PluginTrackSearchResult
                {
                    Id = item.resource_url?.TrimEnd('/').Split('/').Last() ?? string.Empty,
                    Title = item.title,
                    ResourceUrl = item.resource_url,
                    ThumbnailUrl = item.cover_image,
                    Exact = string.Equals(item.title, artist, System.StringComparison.CurrentCultureIgnoreCase)
                });
            }

            // With takeFirstMatch, the first exact result in response order is the only one
            // returned; when no result is exact, the full page comes back either way.
            if (takeFirstMatch && HasExactResults(results))
            {
                return new List<PluginTrackSearchResult> { results.First(x => x.Exact) };
            }

            return results;
        }

        /// <summary>True when a search result's name is the query.</summary>
        public static bool HasExactResults(List<PluginTrackSearchResult> results) => results != null && results.Any(x => x.Exact);

        /// <summary>The search results whose name is the query.</summary>
        public List<PluginTrackSearchResult> GetExactTrackResult(List<PluginTrackSearchResult> results) => results.Where(x => x.Exact).ToList();

        /// <summary>
        /// Loads the artist with this Discogs id into ExactArtistResponse (null when nothing came back).
        /// </summary>
        public async Task DownloadArtistById(string discogsId)
        {
            // A null artist or one with an empty name stores null, so callers can test
            // ExactArtistResponse for null to learn whether the id was found.
            var artist = await GetArtistInformationFromURL("https://api.discogs.com/artists/" + discogsId);
            ExactArtistResponse = string.IsNullOrEmpty(artist?.Name) ? null : artist;
        }

        private PluginTrackSearchResult DiscogsSearchResultToSearchInformation(DiscogsSearchResult item)
        {
            return new PluginTrackSearchResult()
            {
                Title = item.Title,
                Id = item.URI,
                Details = item.Summary
            };
        }

        /// <summary>
        /// Searches the given page and loads details for the first result, which is the exact match
        /// when Search found one; no results give an empty PluginArtist rather than null.
        /// </summary>
        public async Task<PluginArtist> GetArtist(string artist, int page)
        {
            PluginArtist res = new PluginArtist();
            List<PluginTrackSearchResult> searchInformationList = await Search(artist, page);
            if (searchInformationList.Count > 0)
            {
                res = await GetArtistInformationFromURL(searchInformationList[0].Id);
            }

            return res;
        }

        /// <summary>
        /// An empty download returns a PluginArtist this method leaves unfilled; otherwise each
        /// field is set from the deserialized details, and the picture is downloaded before the
        /// method returns.
        /// </summary>
        public async Task<PluginArtist> GetArtistInformationFromURL(string url)
        {
            PluginArtist res = new PluginArtist();
            string jsonDoc = await DiscogsHelper.DownloadDoc(url, true);
            JsonSerializerOptions jsOption = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            };

            if (!string.IsNullOrEmpty(jsonDoc))
            {
                ArtistDetailsResponse artistResponse = JsonSerializer.Deserialize<ArtistDetailsResponse>(jsonDoc, jsOption);
                // Each "\r\n", lone "\r" or lone "\n" becomes one "<br/>", so "a\r\nb\nc" becomes
                // "a<br/>b<br/>c"; the pattern tries "\r\n" first, so a two-character break yields
                // a single tag.
                res.Biography = Regex.Replace(artistResponse.profile, @"\r\n?|\n", "<br/>");
                res.Name = DiscogsHelper.FixArtist(artistResponse.name);
                res.BornName = DiscogsHelper.FixArtist(artistResponse.realname);
                res.Akas = GetAkas(artistResponse);
                res.GroupMembers = GetMembers(artistResponse);
                res.MemberOf = GetMemberOf(artistResponse);
                // Only the first listed URL is kept; a null list or one with no entries gives an
                // empty string.
                res.ArtistUrl = artistResponse.urls == null ? string.Empty : artistResponse.urls.FirstOrDefault() ?? string.Empty;
                res.ImageName = await GetArtistPicture(artistResponse);
            }

            return res;
        }

        /// <summary>
        /// Alias names go through FixArtist, and entries that come out null or empty are dropped; a
        /// null aliases list gives an empty list. GetMembers and GetMemberOf follow the same rule
        /// for members and groups.
        /// </summary>
        private List<string> GetAkas(ArtistDetailsResponse response)
        {
            List<string> akas = new List<string>();
            if (response.aliases != null)
            {
                foreach (Alias alias in response.aliases)
                {
                    string artist = DiscogsHelper.FixArtist(alias.name);
                    if (!string.IsNullOrEmpty(artist))
                    {
                        akas.Add(artist);
                    }
                }
            }

            return akas;
        }

        private List<string> GetMembers(ArtistDetailsResponse response)
        {
            List<string> members = new List<string>();
            if (response.members != null)
            {
                foreach (Member member in response.members)
                {
                    string artist = DiscogsHelper.FixArtist(member.name);
                    if (!string.IsNullOrEmpty(artist))
                    {
                        members.Add(artist);
                    }
                }
            }

            return members;
        }

        private List<string> GetMemberOf(ArtistDetailsResponse response)
        {
            List<string> results = new List<string>();
            if (response.groups != null)
            {
                foreach (DiscogsPlugin.Types.Group memberGroup in response.groups)
                {
                    string artist = DiscogsHelper.FixArtist(memberGroup.name);
                    if (!string.IsNullOrEmpty(artist))
                    {
                        results.Add(artist);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Path.GetTempPath ends with a directory separator, so appending the URI's last segment
        /// names a file in the temp folder. Returns that path when the download reports success,
        /// otherwise an empty string.
        /// </summary>
        private async Task<string> DownloadPicture(string uri)
        {
            string pictureFile = Path.GetTempPath() + Path.GetFileName(uri);
            DiscogsWebRequest request = new DiscogsWebRequest();
            bool answer = await request.DownloadPicture(uri, pictureFile);
            if (answer)
            {
                return pictureFile;
            }

            return string.Empty;
        }

        /// <summary>
        /// Prefers an image typed "primary" (ignoring case; the last one if several); without one,
        /// it takes the image with the largest width times height, the earliest on ties because the
        /// comparison is strict. For example 600x600 (360000) loses to 500x800 (400000). A null or
        /// empty image list gives an empty string, and only the chosen image is downloaded.
        /// </summary>
        private async Task<string> GetArtistPicture(ArtistDetailsResponse response)
        {
            List<DiscogsImgHelper> imageUris = new List<DiscogsImgHelper>();
            int primaryImageIndx = -1;
            if (response.images != null)
            {
                DiscogsImgHelper item;
                int width, height;
                foreach (Image image in response.images)
                {
                    width = image.width;
                    height = image.height;
                    if (image.type.Equals("primary", System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        primaryImageIndx = imageUris.Count;
                    }

                    item = new DiscogsImgHelper
                    {
                        Size = width * height,
                        SourceURL = image.uri
                    };
                    imageUris.Add(item);
                }

                if (primaryImageIndx >= 0)
                {
                    item = imageUris[primaryImageIndx];
                    return await DownloadPicture(item.SourceURL);
                }

                // Find Largest image...
                int bestIndx = -1;
                // Starting below zero lets even a 0x0 image win, so a non-empty list always picks
                // some image.
                int largestSize = -1;
                int indx = 0;
                foreach (DiscogsImgHelper image in imageUris)
                {
                    if (image.Size > largestSize)
                    {
                        bestIndx = indx;
                        largestSize = image.Size;
                    }
                    indx++;
                }

                if (bestIndx >= 0)
                {
                    item = imageUris[bestIndx];
                    return await DownloadPicture(item.SourceURL);
                }
            }

            return string.Empty;
        }
    }
}
