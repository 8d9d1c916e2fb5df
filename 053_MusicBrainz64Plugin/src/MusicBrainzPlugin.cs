/*
 * Looks up releases on MusicBrainz and turns them into the host's search results, album and track
 * records, and cover pictures. Free-text searches filter the hits by the first credited artist and
 * by a perfect score, then fetch each release in full. Disc-ID lookups pick the matching medium
 * and pass it to GetReleaseInformation, which builds the album record and calls
 * GenerateTrackInformation for its tracks. Cover art is located through the Cover Art Archive by
 * GetPictureUrl and downloaded to a temp file by GetPicture. The instance field _currentTrack is
 * shared state that numbers tracks while a disc stub is mapped.
 */
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using BrateRix.Abstractions.Helpers;
using BrateRix.Abstractions.Interfaces;
using MetaBrainz.MusicBrainz;
using MetaBrainz.MusicBrainz.CoverArt;
using MetaBrainz.MusicBrainz.Interfaces;
using MetaBrainz.MusicBrainz.Interfaces.Entities;
using MetaBrainz.MusicBrainz.Interfaces.Searches;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MusicBrainz64Plugin
{
    /// <summary>
    /// One instance serves track search, album lookup and picture search, and every call creates
    /// its own Query, so the only state kept between calls is _currentTrack.
    /// </summary>
    public class MusicBrainzPlugin : IPlugin, ITrackInformationPlugin, IAlbumPicture
    {
        private static readonly Guid _musicBrainzDefaultVariousArtistsEntry = new Guid(@"89ad4ac3-39f7-470e-963a-56509c546377");

        private const string USER_AGENT = @"helium";
        private const string CONSUMER = @"http://www.musicmanager.example";

        /// <summary>
        /// Running track number read and advanced by ToPluginTrackInformation; GetAlbumInformation
        /// resets it to 0 right before mapping a stub's tracks, so the numbers start at 1 for each
        /// stub.
        /// </summary>
        private int _currentTrack;

        public string Name => @"MusicBrainz plugin";
        public string Version => @"1.0";

        /// <summary>
        /// Reports each candidate release through callback.TrackUpdateCallback as soon as it is
        /// fetched, then sends one last result with IsCompleted set, after the loop, so the
        /// callback always sees the end marker after every release it received.
        /// </summary>
        public async Task GetTrackInformationSearch(string title, string artist, string extraData, int page, ITrackCallback callback)
        {
            Query qry = new Query(USER_AGENT, Version);

            string searchString = title.ToLowerInvariant().Trim();

            // Only one trailing "!" is removed, so "Help!" is searched as "help" and "Wow!!" as
            // "wow!".
            if (searchString.EndsWith("!"))
            {
                searchString = searchString.Substring(0, searchString.Length - 1);
            }

            ISearchResults<ISearchResult<IRelease>> searchResults = await qry.FindReleasesAsync(searchString);

            // The artist is compared case-insensitively with the name of the first credited artist
            // of each hit.
            ISearchResult<IRelease>[] releaseArtists = searchResults.Results
                .Where(x => x.Item?.ArtistCredit?.First().Artist?.Name?.ToLowerInvariant() == artist.ToLowerInvariant())
                .ToArray();

            // If no hit names the given artist, every hit is kept, so an artist spelled
            // differently still gets results.
            if (!releaseArtists.Any())
            {
                releaseArtists = searchResults.Results.ToArray(); // Use the unfiltered list
            }

            // A score of 100 marks the best matches; if none reaches it, all of the remaining hits
            // are used instead.
            IEnumerable<ISearchResult<IRelease>> releases = releaseArtists.Where(x => x.Score == 100);

            if (!releases.Any())
            {
                releases = releaseArtists;
            }

            foreach (ISearchResult<IRelease> r in releases)
            {
                Guid id = r.Item.Id;
                // The search result carries only summary data, so each release is fetched again
                // with its labels and recordings to read label, format and date.
                IRelease release = await qry.LookupReleaseAsync(id, Include.Labels | Include.Recordings);

                // The artist shown in the title comes from the search hit, while the label,
                // format, date and id come from the full lookup.
                string releaseArtist = r.Item.ArtistCredit?.First()?.Artist?.Name;

                if (string.IsNullOrEmpty(releaseArtist))
                {
                    releaseArtist = @"Unknown artist";
                }

                PluginTrackSearchResult tri = new PluginTrackSearchResult
                {
                    CatalogNumber = (release.LabelInfo?.FirstOrDefault())?.CatalogNumber,
                    Title = $@"{releaseArtist} - {release.Title}"
                };

                if (release.Date?.Year != null)
                {
                    tri.Year = release.Date.Year.ToString();
                }

                tri.Format = (release.Media?.FirstOrDefault())?.Format;
                tri.Label = release.LabelInfo?.FirstOrDefault()?.Label?.Name;
                tri.Id = release.Id.ToString();

                callback.TrackUpdateCallback(tri);
            }

            callback.TrackUpdateCallback(new PluginTrackSearchResult
            {
                IsCompleted = true
            });
        }

        /// <summary>
        /// Looks up the release whose MusicBrainz id was picked from the search and builds the
        /// album from its first medium only. Cancellation is checked once before the try block, so
        /// it surfaces as OperationCanceledException; cancellation later inside
        /// GenerateTrackInformation throws a plain Exception, which the catch turns into an empty
        /// PluginAlbumInformation, as it does with a bad id or a failed request.
        /// </summary>
        public async Task<PluginAlbumInformation> GetTrackInformationResult(string id, string data, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            try
            {
                Query qry = new Query(USER_AGENT, Version);
                IRelease release = await qry.LookupReleaseAsync(Guid.Parse(id), Include.Artists | Include.Labels | Include.Recordings);

                return await GetReleaseInformation(release, release.Media.First(), ct);
            }
            catch
            {
                // ignore any error, It just means there are no track but we will return something to prevent crash
                return new PluginAlbumInformation();
            }
        }

        /// <summary>
        /// Accepts only a MusicBrainz disc ID. Any other id type, a lookup failure, or a disc with
        /// no matching release or medium ends in the catch and returns an empty
        /// PluginAlbumInformation. A disc that is linked to releases uses the full release path;
        /// one known only as a stub is mapped directly from the stub's artist, title and tracks.
        /// </summary>
        public async Task<PluginAlbumInformation> GetAlbumInformation(string id, PluginExternalIds idType, CancellationToken ct)
        {
            try
            {
                if (idType != PluginExternalIds.MusicBrainzDiscId)
                {
                    throw new Exception(@"ID not supported");
                }

                Query qry = new Query(USER_AGENT, Version);
                IDiscIdLookupResult release = await qry.LookupDiscIdAsync(id, null, Include.Artists | Include.Labels | Include.Recordings | (Include)(1L << 16));

                if (release.Disc?.Releases != null)
                {
                    // Disc and Media information
                    IRelease rel = release.Disc.Releases.FirstOrDefault();
                    if (rel == null)
                    {
                        throw new Exception(@"No release found");
                    }

                    IMedium media = null;
                    if (rel.Media != null)
                    {
                        foreach (IMedium medium in rel.Media)
                        {
                            if (medium.Discs != null)
                            {
                                foreach (IDisc cd in medium.Discs)
                                {
                                    // The loop does not stop at a match, so if several media carry
                                    // this disc id, the last one found is used.
                                    if (cd.Id == id)
                                    {
                                        // This medium is the one we need
                                        media = medium;
                                    }
                                }
                            }
                        }
                    }

                    if (media == null)
                    {
                        throw new Exception(@"Could not find valid media.");
                    }

                    return await GetReleaseInformation(rel, media, ct);
                }
                else if (release.Stub != null)
                {
                    // Must run before the Select below is forced by ToList, because
                    // ToPluginTrackInformation numbers tracks from this field.
                    _currentTrack = 0;

                    return new PluginAlbumInformation
                    {
                        Artist = release.Stub.Artist,
                        AlbumArtist = release.Stub.Artist,
                        Title = release.Stub.Title,
                        TrackList = (release.Stub.Tracks ?? Array.Empty<ISimpleTrack>()).Select(ToPluginTrackInformation).ToList()
                    };
                }
            }
            catch
            {
                // ignore any error, It just means there are no track but we will return something to prevent crash
            }

            return new PluginAlbumInformation();
        }

        /// <summary>
        /// Increments before building the record, so the first track of a stub gets CurrentTrack 1.
        /// </summary>
        private PluginTrackInformation ToPluginTrackInformation(ISimpleTrack track)
        {
            _currentTrack += 1;

            return new PluginTrackInformation
            {
                Artist = track.Artist,
                Title = track.Title,
                Duration = (int)track.Length.TotalSeconds,
                CurrentTrack = _currentTrack
            };
        }

        /// <summary>
        /// Builds the album record for one medium of a release: the release id as an external id,
        /// title, credited album artist, catalog number and label, year, a downloaded cover, the
        /// medium's tracks and, for multi-medium releases, the disc position and count.
        /// </summary>
        private async Task<PluginAlbumInformation> GetReleaseInformation(IRelease release, IMedium media, CancellationToken ct)
        {
            Dictionary<PluginExternalIds, string> externalIds = new Dictionary<PluginExternalIds, string>
            {
                { PluginExternalIds.MusicBrainzAlbumId, $@"{release.Id}" }
            };

            Console.WriteLine(@"country: " + release.Country);
            Console.WriteLine(@"country: " + release.Country);

            PluginAlbumInformation albumInfo = new PluginAlbumInformation
            {
                Title = release.Title,
                AlbumArtist = release.ArtistCredit?.First()?.Name,
                CatalogNumber = release.LabelInfo?.FirstOrDefault()?.CatalogNumber,
                Publisher = release.LabelInfo?.FirstOrDefault()?.Label?.Name,
                ExternalIds = externalIds
            };

            // ReleaseDate holds only the year as text, for example "1997", not a full date.
            if (release.Date?.Year != null)
            {
                int? releaseYear = release.Date.Year;
                albumInfo.ReleaseDate = releaseYear.ToString();
                albumInfo.ReleaseYear = releaseYear.Value;
            }

            //Get Picture
            if (release.CoverArtArchive != null && release.CoverArtArchive.Count > 0)
            {
                // The URL is kept even when the download below fails; in that case PictureFile
                // stays unset.
                albumInfo.AlbumPictureURL = await GetPictureUrl(release);
                PluginImage picture = await GetPicture(albumInfo.AlbumPictureURL);

                //Check if image file has been found
                if (picture != null)
                {
                    albumInfo.PictureFile = picture.Filename;
                }
            }

            albumInfo.TrackList = GenerateTrackInformation(release, media, ct);

            // Runs after GenerateTrackInformation's own fallback, so tracks still without an
            // artist, such as those whose release artist has the
            // _musicBrainzDefaultVariousArtistsEntry id, take the album's credited name.
            foreach (PluginTrackInformation track in albumInfo.TrackList)
            {
                if (string.IsNullOrEmpty(track.Artist))
                {
                    track.Artist = albumInfo.AlbumArtist;
                }
            }

            // Disc numbering is set only when the release has more than one medium; single-disc
            // albums keep the defaults.
            if (release.Media.Count > 1)
            {
                albumInfo.CurrentCD = media.Position;
                albumInfo.TotalCDs = release.Media.Count;
            }

            return albumInfo;
        }

        /// <summary>
        /// Downloads the image to the plugin temp folder under a new random name ending in ".jpg",
        /// whatever the content type. Returns null for an empty URL or when the download, write or
        /// reopen throws.
        /// </summary>
        private async Task<PluginImage> GetPicture(string url)
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    PluginImage img = new PluginImage();

                    if (!string.IsNullOrEmpty(url))
                    {
                        string fileName = url;

                        string randFilename = Guid.NewGuid().ToString();
                        randFilename = $@"{randFilename}.jpg";

                        string pFile = Path.Combine(PluginPathHelper.TempPath, randFilename);

                        HttpClient client = new HttpClient();

                        var data = await client.GetByteArrayAsync(fileName);
                        System.IO.File.WriteAllBytes(pFile, data);

                        img.Filename = pFile;
                        img.FoundByPlugin = Name;

                        // Reopening the written file for reading makes an unreadable file raise
                        // here, so the catch returns null instead of an image pointing at it.
                        using (FileStream fs = new FileStream(img.Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                        }

                        return img;
                    }
                }
            }
            catch (System.Exception)
            {

            }

            return null;
        }

        /// <summary>
        /// Returns the location of the first image typed exactly as Front, otherwise of the first
        /// typed exactly as Back, otherwise an empty string, which GetPicture turns into null.
        /// Because Types is compared for equality, an image tagged with any other type combination
        /// is not picked.
        /// </summary>
        private async Task<string> GetPictureUrl(IRelease release)
        {
            string url = string.Empty;
            CoverArt artClient = new CoverArt();

            MetaBrainz.MusicBrainz.CoverArt.Interfaces.IRelease r = await artClient.FetchReleaseAsync(release.Id);

            MetaBrainz.MusicBrainz.CoverArt.Interfaces.IImage coverArtJpg = r.Images.FirstOrDefault(x => x.Types == CoverArtType.Front);

            if (coverArtJpg != null && coverArtJpg.Location != null)
            {
                url = coverArtJpg.Location.ToString();
            }

            // If there is no front cover art, fallback to back cover art if any
            if (string.IsNullOrEmpty(url))
            {
                coverArtJpg = r.Images.FirstOrDefault(x => x.Types == CoverArtType.Back);

                if (coverArtJpg != null && coverArtJpg.Location != null)
                {
                    url = coverArtJpg.Location.ToString();
                }
            }

            return url;
        }

        /// <summary>
        /// Unlike the track search, hits are not kept when none names the album artist, so a
        /// mismatched artist yields no pictures. Every matching release that has cover art produces
        /// its own updateAction call, so one album may receive several pictures, each tagged with
        /// album.Id.
        /// </summary>
        public async Task GetAlbumPicture(PluginAlbum album, CancellationToken ct, Action<PluginImage> updateAction, string extraData)
        {
            Query qry = new Query(USER_AGENT, Version);

            string searchString = album.AlbumName.ToLowerInvariant().Trim();

            if (searchString.EndsWith("!"))
            {
                searchString = searchString.Substring(0, searchString.Length - 1);
            }

            // Find releases that match the artist
            IEnumerable<ISearchResult<IRelease>> releaseArtists = (await qry.FindReleasesAsync(searchString)).Results
                .Where(x => x.Item.ArtistCredit?.First().Artist?.Name?.ToLowerInvariant() == album.AlbumArtist.ToLowerInvariant());

            // Find releases which exactly match the search string
            IEnumerable<ISearchResult<IRelease>> releases = releaseArtists.Where(x => x.Score == 100);

            if (!releases.Any())
            {
                releases = releaseArtists; // Use the unfiltered list
            }

            foreach (ISearchResult<IRelease> r in releases)
            {
                // Only recordings are requested here; the cover art flags checked below come with
                // the release itself.
                IRelease release = await qry.LookupReleaseAsync(r.Item.Id, Include.Recordings);

                if (release.CoverArtArchive != null && release.CoverArtArchive.Count > 0)
                {
                    string url = await GetPictureUrl(release);

                    PluginImage picture = await GetPicture(url);

                    if (picture != null)
                    {
                        picture.Id = album.Id;
                        updateAction(picture);
                    }
                }
            }
        }

        /// <summary>
        /// Numbers tracks by their position in the medium, from 1 to the medium's track count, not
        /// by any track number stored in the data. Cancellation is checked before each track and
        /// throws a plain Exception that callers catch.
        /// </summary>
        private List<PluginTrackInformation> GenerateTrackInformation(IRelease release, IMedium media, CancellationToken ct)
        {
            List<PluginTrackInformation> rt = new List<PluginTrackInformation>();
            int trackinfo = 1;

            foreach (ITrack item in media.Tracks)
            {
                //Cancellation
                if (ct.IsCancellationRequested)
                {
                    throw new Exception(@"Process was cancelled.");
                }

                //New trackelement
                PluginTrackInformation pluginTrackInformation = new PluginTrackInformation
                {
                    ExternalIds = new Dictionary<PluginExternalIds, string>
                    {
                        { PluginExternalIds.MusicBrainzTrackId, $@"{item.Id}" }
                    },
                    Label = release.LabelInfo?.FirstOrDefault()?.Label?.Name,
                    Artist = item.ArtistCredit?.First()?.Name,
                    MultipleArtists = GetMultipleArtists(item.ArtistCredit),
                    Title = item.Title,
                    Isrc = item.Recording?.Isrcs?.First(),
                    CurrentTrack = trackinfo,
                    TotalTracks = media.Tracks.Count,
                    Album = release.Title
                };

                // A track without a credit of its own takes the release's first credited artist,
                // unless that artist's id equals _musicBrainzDefaultVariousArtistsEntry, in which
                // case it stays empty here.
                if (string.IsNullOrEmpty(pluginTrackInformation.Artist))
                {
                    IArtist artist = release.ArtistCredit?.First()?.Artist;

                    if (artist != null && artist.Id != _musicBrainzDefaultVariousArtistsEntry)
                    {
                        pluginTrackInformation.Artist = artist.Name;
                    }
                }

                if (release.Date?.Year != null)
                {
                    pluginTrackInformation.ReleaseYear = release.Date.Year.Value;
                }

                trackinfo += 1;

                if (release.Media.Count > 1)
                {
                    pluginTrackInformation.CurrentCd = media.Position;
                    pluginTrackInformation.TotalCds = release.Media.Count;
                }

                rt.Add(pluginTrackInformation);
            }

            return rt;
        }

        /// <summary>
        /// Each credit is kept in its listed order, with the join phrase before it (a MusicBrainz join
        /// phrase follows its artist) stored as the function. For "A feat. B", A gets order 0 and B
        /// gets order 1 with " feat. ".
        /// </summary>
        private List<PluginMultipleArtist> GetMultipleArtists(IReadOnlyList<INameCredit> trackArtistCredit)
        {
            // Null and empty credit lists both give an empty list, never null.
            if (trackArtistCredit == null || trackArtistCredit.Count == 0)
            {
                return new List<PluginMultipleArtist>();
            }

            List<PluginMultipleArtist> rt = new List<PluginMultipleArtist>();
            int count = 0;
            string joinPhrase = string.Empty;

            foreach (INameCredit x in trackArtistCredit)
            {
                rt.Add(new PluginMultipleArtist
                {
                    Artist = x.Name,
                    ArtistFunction = joinPhrase,
                    OrderNumber = count
                });
                // The phrase is carried to the next credit, so the last credit's join phrase is
                // never stored.
                joinPhrase = x.JoinPhrase;

                count++;
            }
            return rt;
        }
    }
}
