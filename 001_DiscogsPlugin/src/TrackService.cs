/*
 * Fetches one Discogs release as JSON and maps it into a PluginAlbumInformation that carries album
 * fields and a list of tracks. GetAlbumWithTrackInformation drives the flow in this order: it
 * reads an optional CD filter from data, downloads and deserializes the release, and builds the
 * album fields with GetAlbumInformation. It then scans the images with GetImages and builds the
 * tracks with GetTrackList. For each track, GetTrackList calls GetTrackArtists and
 * GetExtraArtists, and GetExtraArtists both returns credit text and adds involved persons to the
 * track it is given. PostFillAlbumFields runs last because it copies album values into the
 * finished track list and counts CDs from it.
 */
using DiscogsPlugin.Types;
using BrateRix.Abstractions.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace DiscogsPlugin
{
    public class TrackService
    {
        /// <summary>
        /// itemID is passed unchanged as the request address, and data may hold a "cd:N" filter.
        /// When data has no cd: prefix, all tracks are returned; when N parses, only the tracks on
        /// CD N are returned.
        /// </summary>
        public async Task<PluginAlbumInformation> GetAlbumWithTrackInformation(string itemID, string data, CancellationToken ct)
        {
            // This flag gates both download calls below. While it is true, the else branch is
            // always taken and only the image-size scan runs.
            bool skipImageDownload = true;
            // -1 means no CD filter. For data "cd:2", TryParse sets 2. For "cd:x", TryParse fails
            // and writes 0, so only tracks whose CurrentCd is 0 are kept.
            int specificCd = -1;

            //the data can contain a "cd:" and this means the user is searching a specific CD from the release. (if release contains more than one CD)
            if (data.StartsWith("cd:", StringComparison.CurrentCultureIgnoreCase))
            {
                int.TryParse(data.Replace("cd:", string.Empty), out specificCd);
            }

            var startUrl = $"{itemID}";
            var startTime = Environment.TickCount;

            var dwr = new DiscogsWebRequest();
            var resp = await dwr.GetContent(startUrl);
            // Cancellation is checked only after the request completes, so a cancelled token still
            // waits for the response but stops before parsing.
            ct.ThrowIfCancellationRequested();

            // Case-insensitive matching lets lower-case members such as artists and tracklist bind
            // to the JSON keys whatever their case.
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };

            var trackResponse = JsonSerializer.Deserialize<TrackResponse>(resp, options);
            var albumInformation = GetAlbumInformation(trackResponse);
            //Simple hack to get the artist id. we just pick the FIRST artist from the list, 
            var artistId = trackResponse.artists.Any() ? trackResponse.artists.First().id.ToString() : string.Empty;
            var releaseId = trackResponse.id.ToString();

            //load the picture
            var imageSearch = GetImages(trackResponse);
            // Item1 holds one helper per release image, in order. Item2 is the index of the last
            // image typed primary, or -1 when there is none.
            var images = imageSearch.Item1;
            var foundImageIndex = imageSearch.Item2;
            string pictureFile;

            // With a primary image and downloads enabled, that image is saved to the temp folder
            // under the file name taken from its SourceURL. PictureFile is set only when the
            // download reports success.
            if (!skipImageDownload && foundImageIndex >= 0)
            {
                var ptImg = images[foundImageIndex];
                pictureFile = Path.GetTempPath() + Path.GetFileName(ptImg.SourceURL);
                var success = await dwr.DownloadPicture(ptImg.SourceURL, pictureFile);
                if (success)
                {
                    albumInformation.PictureFile = pictureFile;
                }
            }
            else
            {
                //just pick the biggest
                var minSize = -1;
                // A strict greater-than keeps the first of equal sizes: sizes 250000, 360000,
                // 360000 give index 1. Starting at -1 means even a zero-size image is picked, and
                // with no images the index stays -1.
                var counter = 0;
                foreach (var discogsImage in images)
                {
                    if (discogsImage.Size > minSize)
                    {
                        foundImageIndex = counter;
                        minSize = discogsImage.Size;
                    }
                    counter++;
                }

                if (!skipImageDownload && foundImageIndex >= 0)
                {
                    var ptImg = images[foundImageIndex];
                    pictureFile = Path.GetTempPath() + Path.GetFileName(ptImg.SourceURL);
                    var success = await dwr.DownloadPicture(ptImg.SourceURL, pictureFile);
                    if (success)
                    {
                        albumInformation.PictureFile = pictureFile;
                    }
                }
            }

            // Genre, year and album artist are computed once and shared by every track. specificCd
            // decides which tracks are kept.
            albumInformation.TrackList = GetTrackList(trackResponse, releaseId, artistId, GetGenre(trackResponse), albumInformation.ReleaseYear, albumInformation.Artist, specificCd);

            // This call must follow the TrackList assignment, because it reads and updates the
            // finished list.
            PostFillAlbumFields(albumInformation);
            return albumInformation;
        }

        /// <summary>
        /// Builds the album-level fields from the release: title, year, release id, and the first
        /// artist and first label. It also adds an involved-person entry for each release artist
        /// whose fixed name is non-empty, with the role text also passed through FixArtist.
        /// </summary>
        private PluginAlbumInformation GetAlbumInformation(TrackResponse item)
        {
            var retVal = new PluginAlbumInformation
            {
                ReleaseYear = item.year,
                Title = item.title,
                ExternalIds = new Dictionary<BrateRix.Abstractions.Entities.Enums.PluginExternalIds, string> { { BrateRix.Abstractions.Entities.Enums.PluginExternalIds.DiscogsReleaseId, item.id.ToString() } }
            };

            //artist name
            if (item.artists.Any())
            {
                // Album artist is the first credited artist only. The whole list goes into
                // InvolvedPersons below.
                retVal.Artist = DiscogsHelper.FixArtist(item.artists.First().name);
            }

            //label name
            if (item.labels.Any())
            {
                retVal.CatalogNumber = item.labels.First().catno;
                retVal.Publisher = item.labels.First().name;
            }

            if (item.artists.Any())
            {
                foreach (var ip in item.artists)
                {
                    var artistName = DiscogsHelper.FixArtist(ip.name);
                    var artistRole = ip.role;
                    if (!string.IsNullOrEmpty(artistName))
                    {
                        retVal.InvolvedPersons.Add(new PluginInvolvedPerson(DiscogsHelper.FixArtist(artistRole), artistName));
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Builds a list parallel to item.images with Size = width × height, so 600 × 500 gives
        /// 300000. The primary index is overwritten at each match, so when two images are typed
        /// primary, the later one wins.
        /// </summary>
        private (List<DiscogsImgHelper>, int) GetImages(TrackResponse item)
        {
            var retVal = new List<DiscogsImgHelper>();
            var foundImageIndex = -1;
            if (!item.images.Any())
            {
                return (retVal, -1);
            }

            var counter = 0;
            foreach (var i in item.images)
            {
                var width = i.width;
                var height = i.height;

                if (i.type.Equals("primary", StringComparison.CurrentCultureIgnoreCase))
                {
                    foundImageIndex = counter;
                }

                var tmpImg = new DiscogsImgHelper
                {
                    Size = (width * height),
                    SourceURL = item.uri
                };

                retVal.Add(tmpImg);
                counter++;
            }

            return (retVal, foundImageIndex);
        }

        /// <summary>
        /// Prefers the first style over the first genre and strips double quotes. For example, no
        /// styles with genres ["Rock"] returns Rock, and empty lists in both give an empty string.
        /// </summary>
        private string GetGenre(TrackResponse item)
        {
            if (!item.styles.Any())
            {
                if (!item.genres.Any())
                {
                    return string.Empty;
                }

                return item.genres[0].Replace("\"", "");
            }

            return item.styles[0].Replace("\"", "");
        }

        /// <summary>
        /// Turns each tracklist entry whose position is not blank into a track. Entries with a
        /// blank position are skipped, so they neither appear in the list nor count toward
        /// TotalTracks later.
        /// </summary>
        private List<PluginTrackInformation> GetTrackList(TrackResponse item, string releaseId, string artistId, string genre, int releaseYear, string artist, int specificCd)
        {
            var retVal = new List<PluginTrackInformation>();

            foreach (var tl in item.tracklist)
            {
                // A new dictionary is made per track, so no two tracks share one ExternalIds
                // instance.
                var externalIds = new Dictionary<BrateRix.Abstractions.Entities.Enums.PluginExternalIds, string>
                {
                    { BrateRix.Abstractions.Entities.Enums.PluginExternalIds.DiscogsReleaseId, releaseId },
                    { BrateRix.Abstractions.Entities.Enums.PluginExternalIds.DiscogsArtistId, artistId }
                };

                var duration = tl.duration;
                var trackdata = tl.position.Trim();

                if (!string.IsNullOrEmpty(trackdata))
                {
                    // The CD and track numbers come from the position text, and the CD number
                    // decides the filtering below.
                    DiscogsHelper.ParseTrackAndCd(trackdata, out var currentCd, out var currentTrack);

                    var artistList = GetTrackArtists(tl);
                    // Tracks without their own artists fall back to the raw name of the first
                    // release artist, which is not passed through FixArtist. With no release
                    // artists, the list stays empty and Artist becomes an empty string.
                    if (artistList == null || !artistList.Any())
                    {
                        var firstOrDefault = item.artists.FirstOrDefault();
                        if (firstOrDefault != null)
                        {
                            artistList = new List<string> { firstOrDefault.name };
                        }
                    }

                    var trk = new PluginTrackInformation()
                    {
                        Title = tl.title.Trim(),
                        ExternalIds = externalIds,
                        Duration = DateTimeParser.DurationToSeconds(duration),
                        Genre = genre,
                        ReleaseYear = releaseYear,
                        CurrentCd = currentCd,
                        CurrentTrack = currentTrack,
                        Artist = artistList.Any() ? string.Join(" ", artistList.ToArray()) : string.Empty,
                    };

                    // Release-wide extra credits are checked against this track's artist text. As
                    // a side effect, other allowed roles are added to trk.InvolvedPersons.
                    var extraArtists = GetExtraArtists(item, trk);
                    if (extraArtists.Any())
                    {
                        trk.Artist = trk.Artist + " " + DiscogsHelper.GenericListToCsv(extraArtists);
                    }

                    // The " ," left by the last credit joiner is removed, so "A feat. B ," becomes
                    // "A feat. B".
                    trk.Artist = trk.Artist.Trim();

                    if (trk.Artist.EndsWith(","))
                    {
                        trk.Artist = trk.Artist.Remove(trk.Artist.Length - 1, 1).TrimEnd();
                    }

                    // With specificCd at -1, every track is kept; otherwise only tracks whose
                    // CurrentCd equals specificCd are kept.
                    if (specificCd == -1)
                    {
                        retVal.Add(trk);
                    }
                    else if (specificCd > -1 && trk.CurrentCd == specificCd)
                    {
                        retVal.Add(trk);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Produces one entry per track artist: the fixed name followed by its role, or by its join
        /// text when the role is blank, or by a comma when both are blank and there are several
        /// artists. For example, names A and B that FixArtist leaves unchanged, with A joining by
        /// "&amp;" and B having a blank join, give "A &amp;" and "B ,". The caller joins these into
        /// "A &amp; B ," and trims that to "A &amp; B".
        /// </summary>
        private List<string> GetTrackArtists(Tracklist item)
        {
            var retVal = new List<string>();
            if (item.artists != null)
            {
                if (item.artists.Any())
                {
                    foreach (var artist in item.artists)
                    {
                        var artistName = artist.name;

                        var role = artist.role.Trim();
                        if (role == string.Empty)
                        {
                            role = artist.join.Trim();
                        }
                        if (role == string.Empty && item.artists.Count() > 1)
                        {
                            role = ",";
                        }
                        var combo = DiscogsHelper.FixArtist(artistName) + " " + role;
                        combo = combo.Trim();
                        retVal.Add(combo);
                    }
                }
            }
            return retVal;
        }
        private List<string> GetArtists(TrackResponse item)
        {
            var retVal = new List<string>();
            if (item.artists.Any())
            {
                foreach (var artist in item.artists)
                {
                    var artistName = artist.name;

                    var role = artist.role.Trim();
                    if (role == string.Empty)
                    {
                        role = artist.join.Trim();
                    }
                    if (role == string.Empty && item.artists.Count() > 1)
                    {
                        role = ",";
                    }
                    var combo = DiscogsHelper.FixArtist(artistName) + " " + role;
                    combo = combo.Trim();
                    retVal.Add(combo);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Turns release-level extra credits into text placed after the track artist, or into
        /// involved persons. Only roles that pass AllowedRole are used, and the result depends on
        /// the artist text already set on trk.
        /// </summary>
        private List<string> GetExtraArtists(TrackResponse item, PluginTrackInformation trk)
        {
            var retVal = new List<string>();
            foreach (var xa in item.extraartists)
            {
                var name = xa.name;
                var role = xa.role.Trim();

                if (DiscogsHelper.AllowedRole(role))
                {
                    var singleString = false;
                    string newRole = string.Empty;

                    if (role.ToLowerInvariant() == "presenter")
                    {
                        singleString = true;

                        // The presenter is added with a "pres." prefix only when the artist
                        // text does not already contain a presents marker.
                        if (trk.Artist.ToLowerInvariant().IndexOf("presents") < 0 &&
                            trk.Artist.ToLowerInvariant().IndexOf("pres") < 0 &&
                            trk.Artist.ToLowerInvariant().IndexOf("pres.") < 0 &&
                            trk.Artist.ToLowerInvariant().IndexOf("present") < 0 &&
                            trk.Artist.ToLowerInvariant().IndexOf("present.") < 0)
                        {
                            newRole = "pres.";
                        }
                    }
                    else if (role.ToLowerInvariant() == "featuring")
                    {
                        singleString = true;
                        // As with presenter, a "feat." prefix is added only when the artist text
                        // has none of these markers. Otherwise newRole stays empty and the credit
                        // is dropped.
                        if (trk.Artist.ToLowerInvariant().IndexOf("featuring") < 0 &&
                            trk.Artist.ToLowerInvariant().IndexOf("feat") < 0 &&
                            trk.Artist.ToLowerInvariant().IndexOf("feat.") < 0 &&
                            trk.Artist.ToLowerInvariant().IndexOf("feature") < 0)
                        {
                            newRole = "feat.";
                        }
                    }
                    else if (role.ToLowerInvariant() == "vocals")
                    {
                        // Vocals always map to "feat.", without the marker check.
                        singleString = true;
                        newRole = "feat.";
                    }
                    else
                    {
                        // Any other allowed role is kept as it is and goes to InvolvedPersons
                        // rather than into the returned text.
                        newRole = role;
                    }

                    if (newRole != string.Empty)
                    {
                        if (singleString)
                        {
                            // A credit whose name equals the whole artist text, compared
                            // case-insensitively, is not repeated. For example, artist text "B"
                            // with a featuring credit for B adds nothing.
                            if (!trk.Artist.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                            {
                                retVal.Add(newRole + " " + DiscogsHelper.FixArtist(name));
                            }
                        }
                        else
                        {
                            trk.InvolvedPersons.Add(new PluginInvolvedPerson(DiscogsHelper.FixArtist(newRole), DiscogsHelper.FixArtist(name)));
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Copies album values into empty track fields and derives the CD totals. TotalTracks is
        /// the count of the kept list, so with a CD filter it counts only that CD's tracks.
        /// foundCds is the largest CurrentCd seen: tracks on CDs 1 and 2 give 2 for every track and
        /// for the album. When every CurrentCd is 0 or less, the CD fields are left as they are.
        /// </summary>
        private void PostFillAlbumFields(PluginAlbumInformation albumInformation)
        {
            int foundCds = 0;

            if (string.IsNullOrEmpty(albumInformation.Publisher))
            {
                // When the release had no label, the first track's Label is used; with no tracks,
                // the publisher is set to an empty string.
                albumInformation.Publisher = albumInformation.TrackList.Any() ? albumInformation.TrackList.First().Label : string.Empty;
            }

            foreach (var tmpTrack in albumInformation.TrackList)
            {
                if (string.IsNullOrEmpty(tmpTrack.Label))
                {
                    tmpTrack.Label = albumInformation.Publisher;
                }
                if (string.IsNullOrEmpty(tmpTrack.CatalogNumber))
                {
                    tmpTrack.CatalogNumber = albumInformation.CatalogNumber;
                }
                if (string.IsNullOrEmpty(tmpTrack.Album))
                {
                    tmpTrack.Album = albumInformation.Title;
                }
                if (string.IsNullOrEmpty(tmpTrack.AlbumArtist))
                {
                    tmpTrack.AlbumArtist = albumInformation.AlbumArtist;
                }
                if (tmpTrack.TotalTracks <= 0)
                {
                    tmpTrack.TotalTracks = albumInformation.TrackList.Count;
                }

                if (tmpTrack.CurrentCd > foundCds)
                {
                    foundCds = tmpTrack.CurrentCd;
                }
            }

            if (foundCds > 0)
            {
                foreach (var tmpTrack in albumInformation.TrackList)
                {
                    tmpTrack.TotalCds = foundCds;
                }

                albumInformation.TotalCDs = foundCds;
                // CurrentCD takes the CD of the first kept track, so with a "cd:2" filter it is 2.
                albumInformation.CurrentCD = albumInformation.TrackList.Any() ? albumInformation.TrackList.First().CurrentCd : 0;
            }
        }
    }
}
