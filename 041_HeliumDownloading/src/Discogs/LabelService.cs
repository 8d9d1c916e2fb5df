/*
 * Searches the Discogs database for record labels and loads one label's details into a
 * PluginLabelInformation. Search narrows a results page to a single exact title match when one
 * exists. GetLabel passes the first remaining result's resource URL to GetLabelInformationFromURL,
 * which fills in profile, names, sublabels, web page, parent label and a picture saved to the temp
 * folder. A failed search download gives an empty list rather than an exception.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;
using DiscogsPlugin;
using DiscogsPlugin.Types;

namespace Helium.Downloading.Discogs
{
    public class DiscogsLabelService
    {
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
        /// An exact match here needs only the title to equal the query as given, ignoring case,
        /// with no cover-image check; the last matching entry wins. Each result's Id is the label's
        /// resource URL, ready for GetLabelInformationFromURL.
        /// </summary>
        public async Task<List<PluginTrackSearchResult>> Search(string label, int page)
        {
            List<PluginTrackSearchResult> searchInformationList = new List<PluginTrackSearchResult>();
            List<DiscogsSearchResult> resList = new List<DiscogsSearchResult>();
            int primaryMatch = -1;
            string fixedLabel = DiscogsHelper.FixArtist(label);
            string initialUrl = DiscogsHelper.PrepareAndUrlEncode("https://api.discogs.com/database/search?type=label&q={0}", fixedLabel);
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

            LabelResponse labelResponse = JsonSerializer.Deserialize<LabelResponse>(content, jsOption);

            foreach (var item in labelResponse.results)
            {
                if (string.Equals(item.title, label, System.StringComparison.CurrentCultureIgnoreCase))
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

            // With an exact match only that result is returned; otherwise the whole page is
            // returned, in response order.
            if (primaryMatch >= 0)
            {
                DiscogsSearchResult item = resList[primaryMatch];
                searchInformationList.Add(DiscogsSearchResultToSearchInformation(item));
            }
            else
            {
                foreach (DiscogsSearchResult discogsSearchResult in resList)
                {
                    searchInformationList.Add(DiscogsSearchResultToSearchInformation(discogsSearchResult));
                }
            }

            return searchInformationList;
        }

        /// <summary>
        /// A blank or whitespace-only download returns an empty PluginLabelInformation before any
        /// parsing. Contact info goes through FixArtist just as the name does, and the web page is
        /// the first listed URL or an empty string.
        /// </summary>
        public async Task<PluginLabelInformation> GetLabelInformationFromURL(string url)
        {
            PluginLabelInformation res = new PluginLabelInformation();
            string jsonDoc = await DiscogsHelper.DownloadDoc(url, true);
            if (string.IsNullOrWhiteSpace(jsonDoc))
            {
                return new PluginLabelInformation();
            }

            JsonSerializerOptions jsOption = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            };

            LabelDetailResponse labelResponse = JsonSerializer.Deserialize<LabelDetailResponse>(jsonDoc, jsOption);
            res.Profile = labelResponse.profile;
            res.Name = DiscogsHelper.FixArtist(labelResponse.name);
            res.ContactInfo = DiscogsHelper.FixArtist(labelResponse.contact_info);
            res.Sublabels = GetSublabels(labelResponse);
            res.WebPage = labelResponse.urls?.FirstOrDefault() ?? string.Empty;
            // A label with no parent gets an empty string rather than null.
            res.ParentLabel = labelResponse.parent_label == null ? string.Empty : labelResponse.parent_label.name;
            res.ImageName = await GetImages(labelResponse);

            return res;
        }

        /// <summary>
        /// No search results give an empty PluginLabelInformation, never null.
        /// </summary>
        public async Task<PluginLabelInformation> GetLabel(string label, int page)
        {
            PluginLabelInformation res = new PluginLabelInformation();
            List<PluginTrackSearchResult> searchInformationList = await Search(label, page);
            if (searchInformationList.Count > 0)
            {
                res = await GetLabelInformationFromURL(searchInformationList[0].Id);
            }

            return res;
        }

        /// <summary>
        /// Sublabel names are copied as given, with no FixArtist and no dropping of empty ones; a
        /// null list gives an empty list.
        /// </summary>
        private List<string> GetSublabels(LabelDetailResponse item)
        {
            List<string> results = new List<string>();
            if (item.sublabels != null)
            {
                foreach (Sublabel sublabel in item.sublabels)
                {
                    results.Add(sublabel.name);
                }
            }

            return results;
        }

        /// <summary>
        /// Picks the image the same way the artist picture is picked: a "primary" image if any (the
        /// last one), else the largest width times height, the earliest on ties. primaryImageIndx
        /// is reused for the largest-image search; it is still -1 at that point, because a primary
        /// hit returns early.
        /// </summary>
        private async Task<string> GetImages(LabelDetailResponse item)
        {
            int primaryImageIndx = -1;
            List<DiscogsImgHelper> imageUris = new List<DiscogsImgHelper>();
            if (item.images != null)
            {
                int width, height;
                string uri;
                foreach (Image image in item.images)
                {
                    width = image.width;
                    height = image.height;
                    if (image.type.Equals("primary", System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        primaryImageIndx = imageUris.Count;
                    }

                    uri = image.uri;
                    imageUris.Add(new DiscogsImgHelper
                    {
                        Size = width * height,
                        SourceURL = uri
                    });
                }

                if (primaryImageIndx >= 0)
                {
                    return await DownloadImage(imageUris[primaryImageIndx].SourceURL);
                }

                // Starting at -1 means any image, even 0x0, beats it, so a non-empty list always
                // downloads one image.
                int largesSize = -1;
                int indx = 0;
                foreach (DiscogsImgHelper image in imageUris)
                {
                    if (image.Size > largesSize)
                    {
                        primaryImageIndx = indx;
                        largesSize = image.Size;
                    }

                    indx++;
                }

                if (primaryImageIndx >= 0)
                {
                    return await DownloadImage(imageUris[primaryImageIndx].SourceURL);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Writes into the temp folder under the URI's last segment and returns that path, or an
        /// empty string if the download reports failure.
        /// </summary>
        private async Task<string> DownloadImage(string uri)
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
    }
}
