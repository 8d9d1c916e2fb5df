/*
 * Looks up album and track metadata and cover images from MusicBrainz and the Cover Art Archive,
 * through the MetaBrainz client library. Searches lower-case and trim a title, find releases,
 * narrow them by the first credited artist's name and then by a perfect score of 100, and look up
 * each remaining release in full. Search results and images are pushed one at a time to a callback
 * supplied by the caller instead of being returned, and track searches end with a completion
 * marker. Lookups by release ID and by disc ID both go through GetReleaseInformation, which
 * flattens the release's media into a numbered track list. The class holds no mutable fields, and
 * each method builds its own Query client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using BrateRix.Abstractions;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Interfaces;
using BrateRix.Helpers;
using MetaBrainz.MusicBrainz;
using MetaBrainz.MusicBrainz.CoverArt;
using MetaBrainz.MusicBrainz.CoverArt.Interfaces;
using MetaBrainz.MusicBrainz.Interfaces.Entities;
using MetaBrainz.MusicBrainz.Interfaces.Searches;

namespace MusicBrainzPlugin
{
    public class MusicBrainzPlugin : IPlugin, ITrackInformationPlugin, IAlbumPicture
    {
        public string Name => "MusicBrainz plugin";

        public string Version { get; } = "1.0";

        // Well known MusicBrainz ID for "Various Artists"
        private static readonly Guid _musicBrainzDefaultVariousArtistsEntry =
            new Guid("89ad4ac3-39f7-470e-963a-56509c546377");

        public async Task GetTrackInformationSearch(string title, string artist, string extraData, int page,
            ITrackCallback callback)
        {
            var qry = new Query("helium");

            // Remove exclamation marks
            var query = title.ToLowerInvariant().Trim();
            if (query.EndsWith("!"))
                query = query.Substring(0, query.Length - 1);

            var search = await qry.FindReleasesAsync(query);
            // Both sides are lower-cased so the match ignores case, and only the first artist
            // credit is compared.
            var result = search.Results.Where(x => x.ArtistCredit?.First()?.Artist.Name.ToLowerInvariant() ==
                                                   artist.ToLowerInvariant());
            // If no release matches the artist, use all results
            if (!result.Any())
                result = search.Results;
            // If there is a subset with a strict equals make use of those
            var bestResult = result.Where(x => x.Score == 100);
            // The narrowing has two stages: with 8 results, 3 matching the artist and 1 of those
            // scoring 100, only that one is looked up. If none of the 3 scores 100, all 3 are
            // looked up.
            if (!bestResult.Any())
                bestResult = result;

            // Each release costs one more network lookup, done one after another. The callback
            // fires as each lookup finishes, so results arrive in search order.
            foreach (IFoundRelease release in bestResult)
            {
                var id = release.MbId;
                // The search result lacks labels and media, so the full release is fetched.
                var foundRelease = await qry.LookupReleaseAsync(id, Include.Recordings);

                var artistName = release?.ArtistCredit?.First()?.Artist?.Name;
                if (string.IsNullOrEmpty(artistName))
                    artistName = "Unknown artist";

                // Title joins the artist and the release title, for example "Artist - Album".
                var pluginResult = new PluginTrackSearchResult
                {
                    CatalogNumber = foundRelease.LabelInfo?.FirstOrDefault()?.CatalogNumber,
                    Title = artistName + " - " + foundRelease.Title
                };
                if (foundRelease.Date?.Year != null)
                    pluginResult.Year = foundRelease.Date.Year.ToString();
                pluginResult.Format = foundRelease.Media?.FirstOrDefault()?.Format;
                pluginResult.Label = foundRelease.LabelInfo?.FirstOrDefault()?.Label?.Name;
                // This Id is the release MBID, which GetTrackInformationResult turns back into a
                // Guid with Guid.Parse.
                pluginResult.Id = foundRelease.MbId.ToString();

                callback.TrackUpdateCallback(pluginResult);
            }

            // The completion marker is sent only after every release has been reported. An
            // exception thrown earlier ends the method without sending it.
            callback.TrackUpdateCallback(new PluginTrackSearchResult
            {
                IsCompleted = true
            });
        }

        /// <summary>
        /// Cancellation is checked once, on entry. Any failure, such as an id that is not a GUID or
        /// a network error, returns a new unfilled PluginAlbumInformation instead of throwing.
        /// </summary>
        public async Task<PluginAlbumInformation> GetTrackInformationResult(string id, string data,
            CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            try
            {
                var releaseInfo = new Query("helium");
                var release = await releaseInfo.LookupReleaseAsync(Guid.Parse(id), Include.Artists | Include.Recordings);
                return await GetReleaseInformation(release);
            }
            catch
            {
                return new PluginAlbumInformation();
            }
        }

        public async Task<PluginAlbumInformation> GetAlbumInformation(string id, PluginExternalIds idType,
            CancellationToken ct)
        {
            // We only support disc ids
            try
            {
                // Throwing inside the try sends unsupported id types to the same empty result as a
                // failed lookup.
                if (idType != PluginExternalIds.MusicBrainzDiscId)
                    throw new Exception("ID not supported");

                var releaseInfo = new Query("helium");
                var release = await releaseInfo.LookupDiscIdAsync(id, null, Include.Artists | Include.Recordings);
                // A disc ID can belong to several releases, and only the first one listed is used.
                // Deep fetching is turned on so that tracks without their own artist credit can
                // still get an artist.
                var primaryRelease = release.Disc.Releases.FirstOrDefault();

                if (primaryRelease == null)
                    throw new Exception("No release found");

                var result = await GetReleaseInformation(primaryRelease, true);

                return result;
            }
            catch
            {
                // Unhandled for now.
            }

            return new PluginAlbumInformation();
        }

        /// <summary>
        /// release.Media and each medium's Tracks are enumerated without null checks, so the
        /// release must have been fetched with recordings included.
        /// </summary>
        public async Task<PluginAlbumInformation> GetReleaseInformation(IRelease release,
            bool deepFetchTracks = false)
        {
            var info = new PluginAlbumInformation
            {
                Title = release.Title
            };

            var ids = new Dictionary<PluginExternalIds, string> {[PluginExternalIds.MusicBrainzAlbum] = release.MbId.ToString()};

            // AlbumArtist takes the credit's name as printed, while the track fallback below uses
            // the credited Artist entity's name.
            info.AlbumArtist = release.ArtistCredit?.First()?.Name;
            info.CatalogNumber = release.LabelInfo?.FirstOrDefault()?.CatalogNumber;
            info.Publisher = release.LabelInfo?.FirstOrDefault()?.Label?.Name;
            // Setting IsEmpty to false tells a filled result apart from the empty objects returned
            // on failure.
            info.IsEmpty = false;
            info.ExternalIds = ids;

            if (release.Date?.Year != null)
                info.ReleaseDate = release.Date.Year.ToString();

            info.TrackList = new List<PluginTrackInformation>();

            // cd counts media from 1, and trackNumber restarts for each medium. With two discs of
            // 10 and 12 tracks, the second disc's tracks get CurrentCd 2, numbers 1 to 12 and
            // TotalTracks 12.
            int cd = 1;
            foreach (var medium in release.Media)
            {
                // Track numbers come from each track's position in the medium, not from any number
                // stored on the track.
                int trackNumber = 1;

                // This Query is only used for the deep-fetch recording lookups below.
                var qry = new Query("helium");
                foreach (var track in medium.Tracks)
                {
                    var trackIds = new Dictionary<PluginExternalIds, string>
                        {[PluginExternalIds.MusicBrainzRecording] = track.MbId.ToString()};

                    var pluginTrackInformation = new PluginTrackInformation
                    {
                        Label = release.LabelInfo?.FirstOrDefault()?.Label?.Name,
                        Artist = track.ArtistCredit?.First()?.Name,
                        Title = track.Title,
                        Isrc = track.Recording?.Isrcs?.First(),
                        CurrentTrack = trackNumber,
                        TotalTracks = medium.Tracks.Count,
                        Album = release.Title,
                        ExternalIds = trackIds
                    };

                    // Artist fallback order: the track's own credit, then the release's first
                    // artist, then a recording lookup.
                    if (string.IsNullOrEmpty(pluginTrackInformation.Artist))
                    {
                        var releaseArtist = release.ArtistCredit?.First()?.Artist;
                        // On a compilation credited to Various Artists, the release artist is
                        // skipped. Without deepFetchTracks, an uncredited track keeps an empty
                        // artist.
                        if (releaseArtist != null && releaseArtist.MbId != _musicBrainzDefaultVariousArtistsEntry)
                            pluginTrackInformation.Artist = releaseArtist.Name;
                        else if (deepFetchTracks && track.Recording != null)
                        {
                            // This is one extra sequential request for every uncredited track, so
                            // large compilations are slow to resolve.
                            var trackInformation = await qry.LookupRecordingAsync(track.Recording.MbId, Include.Artists);
                            pluginTrackInformation.Artist = trackInformation.ArtistCredit?.First()?.Artist?.Name;
                        }
                    }

                    if (release.Date?.Year != null)
                        pluginTrackInformation.ReleaseYear = release.Date.Year.Value;
                    trackNumber++;

                    // CD fields are only set on releases with more than one medium, so single-disc
                    // tracks keep their defaults.
                    if (release.Media.Count > 1)
                    {
                        pluginTrackInformation.CurrentCd = cd;
                        pluginTrackInformation.TotalCds = release.Media.Count;
                    }

                    info.TrackList.Add(pluginTrackInformation);
                }

                cd++;
            }

            return info;
        }

        /// <summary>
        /// This uses the same title cleaning and artist narrowing as the track search, but with no
        /// fallback to all results. If no release matches the artist, no image is reported. Each
        /// matching release with art can report its own image, so updateAction may be called
        /// several times.
        /// </summary>
        public async Task GetAlbumPicture(PluginAlbum album, CancellationToken ct,
            Action<PluginImage> updateAction, string extraData)
        {
            // Fetch the release, if it exists in MB
            var qry = new Query("helium");

            // Remove exclamation marks
            var query = album.AlbumName.ToLowerInvariant().Trim();
            if (query.EndsWith("!"))
                query = query.Substring(0, query.Length - 1);

            var search = await qry.FindReleasesAsync(query);
            var result = search.Results.Where(x => x.ArtistCredit?.First()?.Artist.Name.ToLowerInvariant() ==
                                                   album.AlbumArtist.ToLowerInvariant());
            // If there is a subset with a strict equals make use of those
            var bestResult = result.Where(x => x.Score == 100);
            if (!bestResult.Any())
                bestResult = result;

            foreach (var release in bestResult)
            {
                var id = release.MbId;
                var foundRelease = await qry.LookupReleaseAsync(id, Include.Recordings);

                // Releases with no listed cover art are skipped without a Cover Art Archive
                // request.
                if (foundRelease.CoverArtArchive.Count > 0)
                {
                    var locationUrl = string.Empty;
                    var caa = new CoverArt("helium");
                    try
                    {
                        var caaRelease = caa.FetchRelease(foundRelease.MbId);
                        // The front cover is preferred, and the back cover is used only when no
                        // front image gives a location.
                        var coverArt = caaRelease.Images.FirstOrDefault(x => x.Types == CoverArtType.Front);
                        if (coverArt != null)
                            locationUrl = coverArt.Location.ToString();
                        // Check back. Backcover is better than nothing :)
                        if (string.IsNullOrEmpty(locationUrl))
                        {
                            coverArt = caaRelease.Images.FirstOrDefault(x => x.Types == CoverArtType.Back);
                            if (coverArt != null)
                                locationUrl = coverArt.Location.ToString();
                        }

                        if (!string.IsNullOrEmpty(locationUrl))
                        {
                            var singleUpdate = new PluginImage();

                            if (!string.IsNullOrEmpty(locationUrl))
                            {
                                var url = locationUrl;
                                // A fresh GUID file name in the temp folder keeps downloads from
                                // colliding. The files stay on disk for the caller to use.
                                var file = Guid.NewGuid().ToString();
                                file += ".jpg";
                                var pFile = Path.Combine(PluginPathHelper.TempPath, file);
                                var client = new WebClient();
                                var data = await client.DownloadDataTaskAsync(url);
                                File.WriteAllBytes(pFile, data);
                                singleUpdate.Filename = pFile;
                                singleUpdate.FoundByPlugin = Name;
                                // The stream is closed before the image is reported, so the caller
                                // can open the file freely. The bitmap is only read to get its
                                // pixel size.
                                using (var fs = new FileStream(singleUpdate.Filename, FileMode.Open, FileAccess.Read,
                                    FileShare.Read))
                                {
                                    var bitmap = BitmapFrame.Create(fs, BitmapCreateOptions.DelayCreation,
                                        BitmapCacheOption.None);
                                    singleUpdate.Width = bitmap.PixelWidth;
                                    singleUpdate.Height = bitmap.PixelHeight;
                                }

                                // The album's Id is copied so the caller can match the image to
                                // its request.
                                singleUpdate.Id = album.Id;
                                updateAction(singleUpdate);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Unhandled for now.
                    }
                }
            }
        }
    }
}
