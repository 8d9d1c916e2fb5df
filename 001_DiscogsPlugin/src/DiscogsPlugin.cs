using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using BrateRix.Abstractions.Helpers;
using BrateRix.Abstractions.Interfaces;
using Helium.Downloading.Discogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace DiscogsPlugin
{
    /// <summary>
    /// The plug-in the engine finds by interface name and the host asks for by name ("Discogs
    /// plug-in"): release search and track information, album and artist pictures, artist and
    /// label information, on the Discogs services of this assembly.
    /// </summary>
    public class DiscogsPlugin : IPlugin, ITrackInformationPlugin, IAlbumPicture, IArtistPlugin, IArtistPicture, ILabelPlugin
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };

        public string Name => "Discogs plug-in";

        public string Version => "1.0";

        /// <summary>
        /// title is the album title. Each hit goes to the callback, then one entry with IsCompleted
        /// set, also when nothing was found.
        /// </summary>
        public async Task GetTrackInformationSearch(string title, string artist, string extraData, int page, ITrackCallback callback)
        {
            List<PluginTrackSearchResult> results = await new AlbumService().Search(artist, title, page);
            foreach (PluginTrackSearchResult result in results)
            {
                callback.TrackUpdateCallback(result);
            }

            callback.TrackUpdateCallback(new PluginTrackSearchResult { IsCompleted = true });
        }

        /// <summary>
        /// id is the release address a search hit carries; data may be "cd:N" to keep one disc.
        /// </summary>
        public Task<PluginAlbumInformation> GetTrackInformationResult(string id, string data, CancellationToken ct)
        {
            return new TrackService().GetAlbumWithTrackInformation(id, data, ct);
        }

        /// <summary>
        /// Only Discogs release ids are looked up; any other id type gives empty information.
        /// </summary>
        public async Task<PluginAlbumInformation> GetAlbumInformation(string id, PluginExternalIds idType, CancellationToken ct)
        {
            if (idType != PluginExternalIds.DiscogsReleaseId)
            {
                return new PluginAlbumInformation();
            }

            return await new TrackService().GetAlbumWithTrackInformation(string.Format(DiscogsConstants.DISCOGS_RELEASE_URL, id), string.Empty, ct);
        }

        /// <summary>
        /// One picture per release: the release with album.DiscogsReleaseId, else every release the
        /// artist and album search finds. MaxImages in discogs.json caps the count when above 0.
        /// </summary>
        public async Task GetAlbumPicture(PluginAlbum album, CancellationToken ct, Action<PluginImage> updateAction, string extraData)
        {
            List<string> releaseUrls = new List<string>();
            if (!string.IsNullOrEmpty(album.DiscogsReleaseId))
            {
                releaseUrls.Add(string.Format(DiscogsConstants.DISCOGS_RELEASE_URL, album.DiscogsReleaseId));
            }
            else
            {
                foreach (PluginTrackSearchResult result in await new AlbumService().Search(DiscogsHelper.VariousArtistsToVarious(album.AlbumArtist), album.AlbumName, 0))
                {
                    releaseUrls.Add(result.Id);
                }
            }

            await ReportPictures(releaseUrls, album.Id, ct, updateAction);
        }

        /// <summary>
        /// A known Discogs artist id is read directly; otherwise the name is searched.
        /// </summary>
        public async Task<PluginArtist> GetArtistData(PluginArtist artist, CancellationToken ct)
        {
            ArtistService artistService = new ArtistService();
            if (!string.IsNullOrEmpty(artist.DiscogsArtistId))
            {
                return await artistService.GetArtistInformationFromURL($"{DiscogsWebRequest.DiscogsApiUrl}/artists/{artist.DiscogsArtistId}");
            }

            return await artistService.GetArtist(artist.Name, 0);
        }

        /// <summary>
        /// The first label the name search finds; an empty label when there is none.
        /// </summary>
        public Task<PluginLabelInformation> GetLabelData(PluginLabelInformation label, CancellationToken ct)
        {
            return new DiscogsLabelService().GetLabel(label.Name, 0);
        }

        /// <summary>
        /// One picture per artist the search returns (only the exact name match when there is one).
        /// </summary>
        public async Task GetArtistPicture(PluginArtist artist, CancellationToken ct, Action<PluginImage> updateAction)
        {
            List<string> artistUrls = new List<string>();
            foreach (PluginTrackSearchResult result in await new ArtistService().Search(artist.Name, 0))
            {
                artistUrls.Add(result.Id);
            }

            await ReportPictures(artistUrls, artist.Id, ct, updateAction);
        }

        /// <summary>
        /// Reads each release or artist document and reports its picture; documents that fail to
        /// download or have no image are skipped.
        /// </summary>
        private async Task ReportPictures(List<string> resourceUrls, int id, CancellationToken ct, Action<PluginImage> updateAction)
        {
            int maxImages = DiscogsPluginSettingsHelper.GetSettings().MaxImages;
            int reported = 0;
            foreach (string url in resourceUrls)
            {
                if (maxImages > 0 && reported >= maxImages)
                {
                    break;
                }

                ct.ThrowIfCancellationRequested();
                string content = await new DiscogsWebRequest().GetContent(url);
                if (string.IsNullOrEmpty(content))
                {
                    continue;
                }

                Types.AlbumDetailsResponse response = JsonSerializer.Deserialize<Types.AlbumDetailsResponse>(content, JsonOptions);
                PluginImage image = await DownloadPicture(response.images, url);
                if (image != null)
                {
                    image.Id = id;
                    updateAction(image);
                    reported++;
                }
            }
        }

        /// <summary>
        /// Downloads the image typed primary, else the biggest, to a new file in the plug-in temp
        /// folder; null when there is no image or the download fails.
        /// </summary>
        private async Task<PluginImage> DownloadPicture(Types.Image[] images, string resourceUrl)
        {
            List<IntermediaImageMatchInfoClass> found = DiscogsHelper.GetImageResult(images, resourceUrl, out int index);
            if (index < 0)
            {
                for (int i = 0; i < found.Count; i++)
                {
                    if (index < 0 || found[i].Width * found[i].Height > found[index].Width * found[index].Height)
                    {
                        index = i;
                    }
                }
            }

            if (index < 0)
            {
                return null;
            }

            IntermediaImageMatchInfoClass chosen = found[index];
            string pictureFile = Path.Combine(PluginPathHelper.TempPath, Guid.NewGuid() + ".jpg");
            if (!await new DiscogsWebRequest().DownloadPicture(chosen.FullSizeURL, pictureFile))
            {
                return null;
            }

            return new PluginImage
            {
                Filename = pictureFile,
                Width = chosen.Width,
                Height = chosen.Height,
                FoundByPlugin = Name,
                Uri = chosen.FullSizeURL
            };
        }
    }
}
