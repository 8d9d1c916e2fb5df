/*
 * Looks up album and track metadata and cover art on MusicBrainz for the host application's
 * search, album-information and album-picture plugin interfaces. Title and picture searches find
 * releases by text, narrow them by a case-insensitive match on the first credited artist and then
 * by a perfect score, and fetch each remaining release in full. Disc-ID and release-ID lookups
 * both go through GetReleaseInformation, which builds the album record, downloads the cover into a
 * temp file and calls GenerateTrackInformation for the chosen medium. Public lookups catch every
 * exception and return an empty PluginAlbumInformation instead of failing.
 */
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using BrateRix.Abstractions.Helpers;
using BrateRix.Abstractions.Interfaces;
using MetaBrainz.MusicBrainz;
using MetaBrainz.MusicBrainz.Interfaces.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace MusicBrainzPlugin
{
    public class MusicBrainzPlugin : IPlugin, ITrackInformationPlugin, IAlbumPicture
    {
        /// <summary>
        /// Compared against release artist IDs in GenerateTrackInformation so that this entry's
        /// name is never copied onto tracks that have no artist credit of their own.
        /// </summary>
        private static readonly Guid _musicBrainzDefaultVariousArtistsEntry = new Guid("89ad4ac3-39f7-470e-963a-56509c546377");
        /// <summary>
        /// Passed to every MusicBrainz query and cover-art client this class creates.
        /// </summary>
        private const string USER_AGENT = "helium";

        public string Name => "MusicBrainz plugin";

        public string Version => "1.0";

        public async Task GetTrackInformationSearch(string title, string artist, string extraData, int page, ITrackCallback callback)
        {
            var qry = new Query(USER_AGENT);

            // Only one trailing "!" is removed after lowercasing and trimming, so " Help! "
            // becomes "help" but "wow!!" becomes "wow!".
            var searchTitle = title.ToLowerInvariant().Trim();
            if (searchTitle.EndsWith("!"))
            {
                searchTitle = searchTitle.Substring(0, searchTitle.Length - 1);
            }

            var searchResult = await qry.FindReleasesAsync(searchTitle);

            // Compares only the first credited artist, case-insensitively; when nothing matches,
            // every search result is kept rather than none.
            var artistResults = searchResult.Results.Where(x => x.Item?.ArtistCredit?.First()?.Artist?.Name?.ToLowerInvariant() == artist.ToLowerInvariant()).ToArray();
            if (!artistResults.Any())
            {
                artistResults = searchResult.Results.ToArray();
            }

            // A second filter for a perfect score of 100, which also falls back to the wider set
            // when it would leave nothing.
            var scoreMatchResult = artistResults.Where(x => x.Score == 100);
            if (!scoreMatchResult.Any())
            {
                scoreMatchResult = artistResults;
            }

            foreach (var item in scoreMatchResult)
            {
                // Each candidate costs a separate lookup request, made one after another, to get
                // label, date and medium details that the search result lacks.
                var release = await qry.LookupReleaseAsync(item.Item.Id, Include.Recordings);

                var trackResult = new PluginTrackSearchResult()
                {
                    CatalogNumber = release?.LabelInfo?.FirstOrDefault()?.CatalogNumber
                };

                var resultArtist = item.Item.ArtistCredit?.First()?.Artist?.Name;

                if (string.IsNullOrEmpty(resultArtist))
                    resultArtist = "Unknown artist";

                // The displayed title joins artist and release title, e.g. "Unknown artist - Abbey
                // Road" when the search result has no artist name.
                trackResult.Title = resultArtist + " - " + release.Title;

                if (release.Date?.Year != null)
                    trackResult.Year = release.Date.Year.ToString();

                trackResult.Format = release.Media?.FirstOrDefault()?.Format;
                trackResult.Label = release.LabelInfo?.FirstOrDefault()?.Label?.Name;
                trackResult.Id = release.Id.ToString();

                // Results are pushed to the callback one by one as they arrive rather than
                // gathered into a list.
                callback.TrackUpdateCallback(trackResult);
            }

            // A final result flagged IsCompleted marks the end of the stream; it is sent even when
            // no release matched.
            callback.TrackUpdateCallback(new PluginTrackSearchResult { IsCompleted = true });
        }


        public async Task<PluginAlbumInformation> GetTrackInformationResult(string id, string data, CancellationToken ct)
        {
            // Cancellation is checked only here; the token is not passed to the web lookup, though
            // GenerateTrackInformation checks it again per track.
            ct.ThrowIfCancellationRequested();

            try
            {
                var result = await new Query(USER_AGENT).LookupReleaseAsync(Guid.Parse(id), Include.Artists | Include.Recordings);
                // Always builds track information from the release's first medium; any failure,
                // including a bad GUID in id, yields an empty result.
                return await GetReleaseInformation(result, result.Media.First(), ct);
            }
            catch
            {
                return new PluginAlbumInformation();
            }
        }

        public async Task<PluginAlbumInformation> GetAlbumInformation(string id, PluginExternalIds idType, CancellationToken ct)
        {
            try
            {
                // Only MusicBrainz disc IDs are handled; any other ID type throws here and ends in
                // the empty result below.
                if (idType != PluginExternalIds.MusicBrainzDiscId)
                {
                    throw new Exception("ID not supported");
                }

                var discResult = await new Query(USER_AGENT).LookupDiscIdAsync(id, null, Include.Artists | Include.Recordings | Include.DiscIds, false, false);

                // Only the first release that contains this disc is used, even if the disc belongs
                // to several.
                var release = discResult.Disc.Releases.FirstOrDefault();
                if (release == null)
                {
                    throw new Exception("No release found");
                }

                IMedium validMedia = null;

                // The loops do not stop at a match, so if several media list the same disc ID the
                // last one wins.
                foreach (var media in release.Media)
                {
                    foreach (var disc in media.Discs)
                    {
                        if (disc.Id == id)
                        {
                            validMedia = media;
                        }
                    }
                }
                if (validMedia == null)
                {
                    throw new Exception("Could not find valid media.");
                }

                return await GetReleaseInformation(release, validMedia, ct);
            }
            catch
            {
                // ignored
            }

            return new PluginAlbumInformation();
        }

        /// <summary>
        /// Shared by both album lookups; the caller picks the medium, which fixes the track list
        /// and CurrentCD.
        /// </summary>
        private async Task<PluginAlbumInformation> GetReleaseInformation(IRelease release, IMedium media, CancellationToken ct)
        {
            // The dictionary is created up front because the album ID is written into it by index
            // further down.
            var result = new PluginAlbumInformation
            {
                ExternalIds = new Dictionary<PluginExternalIds, string>(),
                Title = release.Title,
                AlbumArtist = release.ArtistCredit?.First()?.Name,
                CatalogNumber = release.LabelInfo?.FirstOrDefault()?.CatalogNumber,
                Publisher = release.LabelInfo?.FirstOrDefault()?.Label?.Name
            };

            if (release.Date?.Year != null)
            {
                result.ReleaseDate = release.Date.Year.ToString();
                result.ReleaseYear = release.Date.Year.Value;
            }

            result.ExternalIds[PluginExternalIds.MusicBrainzAlbumId] = release.Id.ToString();

            // Cover art is requested only when the release reports archived images;
            // AlbumPictureURL is kept even if the download then fails and leaves PictureFile
            // unset.
            if (release.CoverArtArchive != null)
            {
                if (release.CoverArtArchive.Count > 0)
                {
                    result.AlbumPictureURL = await GetPictureUrl(release);

                    var image = await GetPicture(result.AlbumPictureURL);

                    if (image != null)
                    {
                        result.PictureFile = image.Filename;
                    }
                }
            }

            result.TrackList = GenerateTrackInformation(release, media, ct);

            // Disc numbering is filled in only for multi-disc releases, so single-disc albums
            // leave CurrentCD and TotalCDs at their defaults.
            if (release.Media.Count > 1)
            {
                result.CurrentCD = media.Position;
                result.TotalCDs = release.Media.Count;
            }

            return result;
        }

        public async Task GetAlbumPicture(PluginAlbum album, CancellationToken ct, Action<PluginImage> updateAction, string extraData)
        {
            var qry = new Query(USER_AGENT);

            // The search text is taken from AlbumName and trimmed of one trailing "!" as in the
            // track search.
            var searchArtist = album.AlbumName.ToLowerInvariant().Trim();
            if (searchArtist.EndsWith("!"))
            {
                searchArtist = searchArtist.Substring(0, searchArtist.Length - 1);
            }

            // Unlike the track search there is no fallback when no result's first artist matches
            // AlbumArtist, so nothing is reported in that case.
            var searchResult =
                (await qry.FindReleasesAsync(searchArtist)).Results
                    .Where(x => x.Item?.ArtistCredit?.First()?.Artist?.Name?.ToLowerInvariant() == album.AlbumArtist.ToLowerInvariant()).ToList();

            var scoreMatchResult = searchResult.Where(x => x.Score == 100);

            if (!scoreMatchResult.Any())
            {
                scoreMatchResult = searchResult;
            }

            // Every matching release with a downloadable cover triggers updateAction, so one album
            // can receive several images; no completion signal is sent.
            foreach (var item in scoreMatchResult)
            {
                var release = await qry.LookupReleaseAsync(item.Item.Id, Include.Recordings);
                if (release.CoverArtArchive != null)
                {
                    if (release.CoverArtArchive.Count > 0)
                    {
                        var url = await GetPictureUrl(release);
                        var image = await GetPicture(url);

                        if (image != null)
                        {
                            // Tags the image with the album's Id so the receiver can match it to
                            // the request.
                            image.Id = album.Id;
                            updateAction(image);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an empty URL or on any download, file or image error.
        /// </summary>
        private async Task<PluginImage> GetPicture(string url)
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    //generate a new PluginImage to put the picture in
                    var result = new PluginImage();

                    if (!string.IsNullOrEmpty(url))
                    {
                        var picUrl = url;

                        // A fresh GUID name keeps each download in its own temp file; the ".jpg"
                        // extension is applied whatever the image format.
                        var guid = Guid.NewGuid().ToString();
                        guid += ".jpg";
                        var tempFile = Path.Combine(PluginPathHelper.TempPath, guid);
                        var client = new WebClient();
                        var data = await client.DownloadDataTaskAsync(picUrl);
                        File.WriteAllBytes(tempFile, data);

                        result.Filename = tempFile;
                        result.FoundByPlugin = Name;

                        using (var fs = new FileStream(result.Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            // Width and height are read while the file stream is still open, since
                            // the frame is neither cached nor created up front and needs the
                            // stream to read its header.
                            var bitmap = BitmapFrame.Create(fs, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                            result.Width = bitmap.PixelWidth;
                            result.Height = bitmap.PixelHeight;
                        }

                        return result;
                    }
                }
            }
            catch (Exception)
            {
                //  ignored
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string when neither a front nor a back cover is found.
        /// </summary>
        private async Task<string> GetPictureUrl(IRelease release)
        {
            var url = string.Empty;

            var artClient = new MetaBrainz.MusicBrainz.CoverArt.CoverArt(USER_AGENT);
            var artData = await artClient.FetchReleaseAsync(release.Id);

            // This is an equality test, so only an image whose Types is exactly Front matches; a
            // back cover is tried only if no front URL was found.
            var frontCover = artData.Images.FirstOrDefault(x => x.Types == MetaBrainz.MusicBrainz.CoverArt.CoverArtType.Front);
            if (frontCover != null && frontCover.Location != null)
            {
                url = frontCover.Location.ToString();
            }

            if (string.IsNullOrEmpty(url))
            {
                var backCover = artData.Images.FirstOrDefault(x => x.Types == MetaBrainz.MusicBrainz.CoverArt.CoverArtType.Back);
                if (backCover != null && backCover.Location != null)
                {
                    url = backCover.Location.ToString();
                }
            }

            return url;
        }

        /// <summary>
        /// Cancellation is raised as a plain Exception, which the public lookups catch, so a
        /// cancelled lookup returns an empty album record.
        /// </summary>
        private List<PluginTrackInformation> GenerateTrackInformation(IRelease release, IMedium media, CancellationToken ct)
        {
            var result = new List<PluginTrackInformation>();

            // Track numbers come from position in media.Tracks, starting at 1, not from the
            // numbers MusicBrainz stores.
            var trackNumber = 1;

            foreach (var track in media.Tracks)
            {
                if (ct.IsCancellationRequested)
                {
                    throw new Exception("Process was cancelled.");
                }

                var ids = new Dictionary<PluginExternalIds, string>();

                // The track id is stored under the MusicBrainzTrackId key.
                ids[PluginExternalIds.MusicBrainzTrackId] = track.Id.ToString();

                var pluginTrackInformation = new PluginTrackInformation
                {
                    Label = release.LabelInfo?.FirstOrDefault()?.Label?.Name,
                    Artist = track.ArtistCredit?.First()?.Name,
                    MultipleArtists = GetMultipleArtists(track.ArtistCredit),
                    Title = track.Title,
                    Isrc = track.Recording?.Isrcs?.First(),
                    CurrentTrack = trackNumber,
                    TotalTracks = media.Tracks.Count,
                    Album = release.Title,
                    ExternalIds = ids
                };

                // With no track credit the release's first artist is used instead, unless it is
                // the various-artists entry, in which case Artist stays empty.
                if (string.IsNullOrEmpty(pluginTrackInformation.Artist))
                {
                    var artist = release.ArtistCredit?.First()?.Artist;
                    if (artist != null && artist.Id != _musicBrainzDefaultVariousArtistsEntry)
                    {
                        pluginTrackInformation.Artist = artist.Name;
                    }
                }

                if (release.Date?.Year != null)
                {
                    pluginTrackInformation.ReleaseYear = release.Date.Year.Value;
                }

                trackNumber++;

                // As for the album record, per-track disc numbers are set only when the release
                // has more than one medium.
                if (release.Media.Count > 1)
                {
                    pluginTrackInformation.CurrentCd = media.Position;
                    pluginTrackInformation.TotalCds = release.Media.Count;
                }

                result.Add(pluginTrackInformation);
            }

            return result;
        }

        /// <summary>
        /// Never returns null. Each credit after the first takes the join phrase before it (a
        /// MusicBrainz join phrase follows its artist) as ArtistFunction, and order is zero-based,
        /// so "A feat. B" gives A order 0 and B order 1 with " feat. ".
        /// </summary>
        private List<PluginMultipleArtist> GetMultipleArtists(IReadOnlyList<INameCredit> trackArtistCredit)
        {
            //Don't return any data if there aren't any artists in the passed list to parse or the passed value is null
            if (trackArtistCredit == null || trackArtistCredit.Count == 0) return new List<PluginMultipleArtist>();

            var result = new List<PluginMultipleArtist>();

            var index = 0;
            // Starts empty so the first credit gets no join phrase; each later credit receives the
            // phrase stored on the artist before it.
            var joinPhrase = string.Empty;
            foreach (var artist in trackArtistCredit)
            {
                result.Add(new PluginMultipleArtist { Artist = artist.Name, ArtistFunction = joinPhrase, OrderNumber = index });
                joinPhrase = artist.JoinPhrase;
                index++;
            }

            return result;
        }

    }
}
