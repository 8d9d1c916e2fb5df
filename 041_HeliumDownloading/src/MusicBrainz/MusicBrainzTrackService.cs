/*
 * Turns one MusicBrainz release id into a PluginAlbumInformation for a single disc.
 * GetAlbumWithTrackInformation looks the release up, picks the medium with GetMediaForCd, and
 * builds album and per-track data in GetReleaseInformation and GenerateTrackInformation. It then
 * lets the plugin helpers extract remix data and attaches full artist and label records from the
 * two sibling MusicBrainz services. Cover art is resolved through the Cover Art Archive and
 * downloaded to a temporary JPEG file. The cancellation token is checked before the lookup, passed
 * to the release lookup, and checked again for each track.
 */
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using BrateRix.Abstractions.Helpers;
using BrateRix.Abstractions.Interfaces;
using MetaBrainz.MusicBrainz;
using MetaBrainz.MusicBrainz.CoverArt;
using MetaBrainz.MusicBrainz.Interfaces.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Helium.Downloading.MusicBrainz;

public class MusicBrainzTrackService
{
    /// <summary>
    /// Release artist id that GenerateTrackInformation does not copy onto a track as its artist.
    /// </summary>
    private static readonly Guid _musicBrainzDefaultVariousArtistsEntry =
        new("89ad4ac3-39f7-470e-963a-56509c546377");
        
    /// <summary>
    /// selectedCd is 1-based; values of zero or less, or values past the last medium, fall back to
    /// the first medium.
    /// </summary>
    public static async Task<PluginAlbumInformation> GetAlbumWithTrackInformation(
        string id, 
        int selectedCd, 
        IPluginHelpers pluginHelpers,
        CancellationToken ct)
    {
        // This check sits outside the try, so an already-cancelled token surfaces as
        // OperationCanceledException, whereas cancellation seen later is swallowed by the catch
        // below.
        ct.ThrowIfCancellationRequested();

        try
        {
            var query = new Query("helium", "1.0");
            // The Include flags bring labels, artist credits, recordings, release group and genres
            // in one request, which GenerateTrackInformation and GetGenre then read without
            // further lookups.
            var release = await query.LookupReleaseAsync(Guid.Parse(id), Include.Labels | Include.ArtistCredits | Include.Recordings | Include.ReleaseGroups | Include.Genres, cancellationToken:ct);
            var media = GetMediaForCd(selectedCd, release);
            var albumInfo = await GetReleaseInformation(release, media, ct);
            ExtractRemix(albumInfo, pluginHelpers);
            var primaryLabel = release.LabelInfo?.FirstOrDefault();
            if (primaryLabel?.Label != null)
            {
                albumInfo.LabelInformation = await GetLabelInfo(primaryLabel.Label.Id);
            }

            if (release.ArtistCredit != null)
            {
                // Only the first artist credit gets a full artist record, and that lookup may in
                // turn call Discogs.
                var primaryArtist = release.ArtistCredit?[0];
                if (primaryArtist?.Artist != null)
                {
                    albumInfo.ArtistInformation = await GetArtistInfo(primaryArtist.Artist.Id);
                }
            }
            return albumInfo;
        }
        catch
        {
            // Any failure, including a bad id, a network error or cancellation after the first
            // check, yields an empty PluginAlbumInformation instead of an exception.
            return new PluginAlbumInformation();
        }
    }

    private static IMedium GetMediaForCd(int selectedCd, IRelease release)
    {
        if (selectedCd <= 0)
        {
            return release.Media?[0];
        }
        else
        {
            // Example: for a release with 3 media, selectedCd 2 uses index 1, while selectedCd 5
            // gives index 4, which is past the end, so the first medium is used.
            var selectedIndex = selectedCd - 1;
            if (selectedIndex >= release.Media.Count)
            {
                return release.Media[0];
            }

            return release.Media[selectedIndex];
        }
    }

    private static async Task<PluginArtist> GetArtistInfo(Guid artistId)
    {
        return await MusicBrainzArtistService.GetArtist(artistId.ToString());
    }

    private static async Task<PluginLabelInformation> GetLabelInfo(Guid labelId)
    {
        return await MusicBrainzLabelService.GetLabelInformationFromUrl(labelId.ToString());
    }

    private static async Task<PluginAlbumInformation> GetReleaseInformation(IRelease release, IMedium media, CancellationToken ct)
    {
        var externalIds = new Dictionary<PluginExternalIds, string>
        {
            [PluginExternalIds.MusicBrainzAlbumId] = release.Id.ToString()
        };

        Console.WriteLine($"country: {release.Country}");

        var releaseInformation = new PluginAlbumInformation
        {
            Title = release.Title,
            AlbumArtist = release.ArtistCredit?[0]?.Name,
            CatalogNumber = release.LabelInfo?.FirstOrDefault()?.CatalogNumber,
            Publisher = release.LabelInfo?.FirstOrDefault()?.Label?.Name,
            ExternalIds = externalIds,
            Barcode = release.Barcode
        };

        if (release.Date?.Year != null)
        {
            // Only the year is kept, so ReleaseDate holds a value such as "1999" even when the
            // release has a full date.
            releaseInformation.ReleaseDate = release.Date.Year.ToString();
            releaseInformation.ReleaseYear = release.Date.Year.Value;
        }

        // The cover is downloaded only when the archive reports artwork; a failed download leaves
        // PictureFile unset while AlbumPictureURL keeps the resolved address.
        if (release.CoverArtArchive != null && release.CoverArtArchive.Count > 0)
        {
            releaseInformation.AlbumPictureURL =  await GetPictureUrl(release);
            var picture = await GetPicture(releaseInformation.AlbumPictureURL);
            if (picture != null)
            {
                releaseInformation.PictureFile = picture.Filename;
            }
        }

        releaseInformation.TrackList = GenerateTrackInformation(release, media, ct);
        // Tracks still without an artist, including those skipped because the release artist is
        // the various-artists entry, take the album artist credit name.
        foreach (var track in releaseInformation.TrackList)
        {
            if (string.IsNullOrEmpty(track.Artist))
            {
                track.Artist = releaseInformation.AlbumArtist;
            }
        }

        // Disc position and count are set only for multi-disc releases; single-disc albums keep
        // the defaults.
        if (release.Media.Count > 1)
        {
            releaseInformation.CurrentCD = media.Position;
            releaseInformation.TotalCDs = release.Media.Count;
        }

        return releaseInformation;
    }

    private static void ExtractRemix(PluginAlbumInformation albumInformation, IPluginHelpers pluginHelpers)
    {
        pluginHelpers.ExtractRemix(albumInformation);
    }

    private static async Task<string> GetPictureUrl(IRelease release)
    {
        var url = string.Empty;

        var images = await new CoverArt().FetchReleaseAsync(release.Id);

        // Types must equal Front exactly, so an image tagged Front plus another type does not
        // match. When no such front image has a location, the first image typed exactly Back is
        // tried, and with neither the result is an empty string.
        var front = images.Images.FirstOrDefault(x => x.Types == CoverArtType.Front);

        if (front != null && front.Location != null)
        {
            url = front.Location.ToString();
        }

        if (string.IsNullOrEmpty(url))
        {
            front = images.Images.FirstOrDefault(x => x.Types == CoverArtType.Back);
            if (front != null && front.Location != null)
            {
                url = front.Location.ToString();
            }
        }

        return url;
    }

    private static async Task<PluginImage> GetPicture(string url)
    {
        try
        {
            if (!string.IsNullOrEmpty(url))
            {
                var pluginImage = new PluginImage();
                if (!string.IsNullOrEmpty(url))
                {

                    // A fresh Guid name keeps downloads in PluginPathHelper.TempPath from
                    // overwriting each other; the file always gets a .jpg extension whatever the
                    // server returns.
                    var guid = Guid.NewGuid().ToString();
                    guid += ".jpg";
                    var pFile = Path.Combine(PluginPathHelper.TempPath, guid);
                    var client = new HttpClient();
                    var byteArray = await client.GetByteArrayAsync(url);
                    await File.WriteAllBytesAsync(pFile, byteArray);
                    pluginImage.Filename = pFile;
                    pluginImage.FoundByPlugin = "MusicBrainz plugin";
                    return pluginImage;
                }
            }
        }
        catch (Exception)
        {
        }
        // An empty url and any download or write failure end here with null, which
        // GetReleaseInformation treats as no picture.
        return null;
    }

    private static List<PluginTrackInformation> GenerateTrackInformation(IRelease release, IMedium media, CancellationToken ct)
    {
        var trackList = new List<PluginTrackInformation>();
        // trackNumber counts tracks in medium order starting at 1 and does not read the track's
        // own position or number.
        var trackNumber = 1;
        foreach (var track in media.Tracks)
        {
            // A cancelled token raises a plain Exception here, which the catch in
            // GetAlbumWithTrackInformation turns into an empty album.
            if (ct.IsCancellationRequested)
            {
                throw new Exception("Process was cancelled.");
            }

            var dict = new Dictionary<PluginExternalIds, string>
            {
                [PluginExternalIds.MusicBrainzTrackId] = track.Id.ToString()
            };

            // Artist, Isrc and Genre take only the first credit, the first ISRC and the first
            // recording genre. A missing ISRC or genre gives an empty string, while a missing
            // credit leaves Artist null for the fallback below.
            var trackInformation = new PluginTrackInformation
            {
                Label = release.LabelInfo?.FirstOrDefault()?.Label?.Name,
                Artist = track.ArtistCredit?[0]?.Name,
                MultipleArtists = GetMultipleArtists(track.ArtistCredit),
                Title = track.Title,
                Isrc = track.Recording != null && track.Recording.Isrcs != null && track.Recording.Isrcs.Count > 0 ? track.Recording?.Isrcs?[0] : string.Empty,
                CurrentTrack = trackNumber,
                TotalTracks = media.Tracks.Count,
                Album = release.Title,
                ExternalIds = dict,
                Genre = GetGenre(track)
            };

            // Falls back to the release's first credited artist, but skips it when that artist is
            // the various-artists entry, so those tracks stay blank until GetReleaseInformation
            // fills them.
            if (string.IsNullOrEmpty(trackInformation.Artist))
            {
                var releaseArtist = release.ArtistCredit?[0]?.Artist;
                if (releaseArtist != null)
                {
                    if (releaseArtist.Id != _musicBrainzDefaultVariousArtistsEntry)
                    {
                        trackInformation.Artist = releaseArtist.Name;
                    }
                }
            }

            if (release.Date?.Year != null)
            {
                trackInformation.ReleaseYear = release.Date.Year.Value;
            }
            trackNumber++;
            // Per-track disc fields follow the same multi-disc-only rule as the album fields.
            if (release.Media.Count > 1)
            {
                trackInformation.CurrentCd = media.Position;
                trackInformation.TotalCds = release.Media.Count;
            }
            trackList.Add(trackInformation);
        }

        return trackList;
    }

    private static string GetGenre(ITrack track)
    {
        if (track.Recording != null)
        {
            if (track.Recording.Genres != null)
            {
                if (track.Recording.Genres != null && track.Recording.Genres.Any())
                {
                    return track.Recording.Genres[0].Name;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Each credit's ArtistFunction is the join phrase of the credit before it, because a
    /// MusicBrainz join phrase follows the name it belongs to; the first credit gets an empty
    /// function. If the previous join phrase is empty, the credit's own join phrase is used
    /// instead. Example: A with " feat. " followed by B gives A order 0 with no function and B
    /// order 1 with " feat. ".
    /// </summary>
    private static List<PluginMultipleArtist> GetMultipleArtists(IReadOnlyList<INameCredit> trackArtistCredit)
    {
        if (trackArtistCredit == null || trackArtistCredit.Count == 0)
        {
            return new List<PluginMultipleArtist>();
        }

        var artists = new List<PluginMultipleArtist>();
        var count = 0;
        var prefix = string.Empty;
        foreach (var credit in trackArtistCredit)
        {
            var joinPhrase = prefix;
            if (string.IsNullOrEmpty(joinPhrase))
            {
                joinPhrase = credit.JoinPhrase;
            }

            var multipleArtist = new PluginMultipleArtist()
            {
                Artist = credit.Name,
                ArtistFunction = count > 0 ? joinPhrase : string.Empty,
                OrderNumber = count
            };

            artists.Add(multipleArtist);

            prefix = credit.JoinPhrase;
            count++;
        }

        return artists;
    }
}
