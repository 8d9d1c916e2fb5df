/*
 * Fetches one MusicBrainz release and turns a chosen disc into an album record with per-track
 * records. GetAlbumWithTrackInformation looks up the release and picks the medium with
 * GetMediaForCd. GetReleaseInformation builds the album fields, cover art and track list, and the
 * plugin helper's remix extraction runs on the result. Label and artist records are then added
 * through LabelService and ArtistService, each doing its own lookups. Any failure after the first
 * cancellation check yields an empty album instead of an exception.
 */
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using BrateRix.Abstractions.Interfaces;
using MetaBrainz.MusicBrainz;
using MetaBrainz.MusicBrainz.CoverArt;
using MetaBrainz.MusicBrainz.Interfaces.Entities;
using System.Net.Http;

namespace Helium.Downloading.MusicBrainz;

public class TrackService
{
    private static readonly Guid _musicBrainzDefaultVariousArtistsEntry = new("89ad4ac3-39f7-470e-963a-56509c546377");

    public async Task<PluginAlbumInformation> GetAlbumWithTrackInformation(string id, int selectedCd, CancellationToken ct, IPluginHelpers pluginHelpers)
    {
        // Only this check lets cancellation escape as an exception; the later check in
        // GenerateTrackInformation throws inside the try and so ends in an empty album.
        ct.ThrowIfCancellationRequested();
        try
        {
            var query = new Query("helium", "1.0");
            var release = await query.LookupReleaseAsync(Guid.Parse(id), Include.Artists | Include.Labels | Include.Recordings | Include.Aliases | Include.WorkLevelRelationships);
            var media = GetMediaForCd(selectedCd, release);

            var albumInfo = await GetReleaseInformation(release, media, ct);
            // Runs on the finished album, track list included, before label and artist data are
            // attached.
            ExtractRemix(albumInfo, pluginHelpers);
            if (release.LabelInfo != null)
            {
                // Only the first label entry is used; a release with an empty label list gets no
                // label information.
                var label = release.LabelInfo.FirstOrDefault();
                if (label != null && label.Label != null)
                {
                    // The label's Guid goes out as a string, which LabelService parses back with
                    // Guid.Parse.
                    albumInfo.LabelInformation = await GetLabelInfo(label.Label.Id);
                }
            }
            if (release.ArtistCredit != null)
            {
                // First throws on an empty credit list, and the catch below then returns an empty
                // album.
                var x = release.ArtistCredit.First();
                if (x != null && x.Artist != null)
                {
                    albumInfo.ArtistInformation = await GetArtistInfo(x.Artist.Id);
                }
            }

            return albumInfo;
        }
        catch
        {
            // Every exception is swallowed here, including the cancellation thrown from
            // GenerateTrackInformation, and the caller gets a blank album.
            return new PluginAlbumInformation();
        }
    }

    /// <summary>
    /// Gets the correct media object based on the selected CD.
    /// </summary>
    /// <param name="selectedCd"></param>
    /// <param name="release"></param>
    /// <returns></returns>
    private static IMedium GetMediaForCd(int selectedCd, IRelease release)
    {
        // selectedCd is 1-based: on a three-disc release, 2 reads Media[1], while 0, negative
        // values, or 4 and above all fall back to the first medium.
        if (selectedCd <= 0)
        {
            return release.Media.First();
        }

        var indexValue = selectedCd - 1;
        if (indexValue >= release.Media.Count)
        {
            return release.Media.First();
        }

        return release.Media[indexValue];
    }

    private async Task<PluginArtist> GetArtistInfo(Guid artistId)
    {
        ArtistService artistService = new ArtistService();
        return await artistService.GetArtist(artistId.ToString());
    }

    private async Task<PluginLabelInformation> GetLabelInfo(Guid labelId)
    {
        LabelService artistService = new LabelService();
        return await artistService.GetLabelInformationFromURL(labelId.ToString());
    }

    private async Task<PluginAlbumInformation> GetReleaseInformation(IRelease release, IMedium media, CancellationToken ct)
    {
        var albumInformation = new PluginAlbumInformation
        {
            ExternalIds = new Dictionary<PluginExternalIds, string>
            {
                {
                    PluginExternalIds.MusicbrainzAlbumId, release.Id.ToString()
                }
            },
            Title = release.Title,
            AlbumArtist = release.ArtistCredit?.First()?.Name,
            CatalogNumber = release.LabelInfo?.FirstOrDefault()?.CatalogNumber,
            Publisher = release.LabelInfo?.FirstOrDefault()?.Label?.Name,
            Barcode = release.Barcode,
        };
        Console.WriteLine($"country: {release.Country}");
        // Only the year is kept, so ReleaseDate holds e.g. "1997" even when the month and day are
        // known.
        if (release.Date?.Year is not null)
        {
            albumInformation.ReleaseDate = release.Date.Year.ToString();
            albumInformation.ReleaseYear = release.Date.Year.Value;
        }

        // Cover art is fetched only when the release reports archived images; a failed download
        // leaves PictureFile unset while AlbumPictureURL keeps the URL.
        if (release.CoverArtArchive != null && release.CoverArtArchive.Count > 0)
        {
            albumInformation.AlbumPictureURL = await GetPictureUrl(release);
            var picture = await GetPicture(albumInformation.AlbumPictureURL);
            if (picture != null)
            {
                albumInformation.PictureFile = picture.Filename;
            }
        }

        albumInformation.TrackList = GenerateTrackInformation(release, media, ct);
        foreach (PluginTrackInformation item in albumInformation.TrackList)
        {
            // Tracks still without an artist take the album artist's credited name, including
            // tracks skipped because the release credit is the various-artists entry.
            if (string.IsNullOrEmpty(item.Artist))
            {
                item.Artist = albumInformation.AlbumArtist;
            }
        }

        // Disc numbering is set only for multi-disc releases; single-disc albums leave CurrentCD
        // and TotalCDs at their defaults.
        if (release.Media.Count > 1)
        {
            albumInformation.CurrentCD = media.Position;
            albumInformation.TotalCDs = release.Media.Count;
        }

        return albumInformation;
    }

    private void ExtractRemix(PluginAlbumInformation albumInformation, IPluginHelpers pluginHelpers)
    {
        pluginHelpers.ExtractRemix(albumInformation);
    }

    /// <summary>
    /// Gets the picture URL.
    /// </summary>
    /// <param name="release">The album.</param>
    /// <returns>The picture URL.</returns>
    private async Task<string> GetPictureUrl(IRelease release)
    {
        var url = string.Empty;
        var client = new CoverArt();
        var covers = await client.FetchReleaseAsync(release.Id);
        // Matches an image whose type is exactly Front, then one whose type is exactly Back; if
        // neither has a location the result is the empty string, which GetPicture treats as no
        // picture.
        var cover = covers.Images.FirstOrDefault(x => x.Types == CoverArtType.Front);
        if (cover != null && cover.Location != null)
        {
            url = cover.Location.ToString();
        }

        if (string.IsNullOrEmpty(url))
        {
            cover = covers.Images.FirstOrDefault(x => x.Types == CoverArtType.Back);
            if (cover != null && cover.Location != null)
            {
                url = cover.Location.ToString();
            }
        }

        return url;
    }

    private async Task<PluginImage?> GetPicture(string url)
    {
        try
        {
            if (!string.IsNullOrEmpty(url))
            {
                PluginImage picture = new PluginImage();
                if (!string.IsNullOrEmpty(url))
                {
                    var x = url;
                    // A fresh GUID name under the plugin temp folder keeps downloads from
                    // colliding; the .jpg suffix is fixed whatever format the bytes are in.
                    var filename = Guid.NewGuid().ToString();
                    filename += ".jpg";
                    string tempFile = Path.Combine(BrateRix.Abstractions.Helpers.PluginPathHelper.TempPath, filename);
                    var httpClient = new HttpClient();
                    byte[] array = await httpClient.GetByteArrayAsync(x);
                    File.WriteAllBytes(tempFile, array);

                    picture.Filename = tempFile;
                    picture.FoundByPlugin = "MusicBrainz plugin";
                    using (FileStream fileStream = new FileStream(picture.Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                    }

                    return picture;
                }
            }
        }
        catch (Exception)
        {
        }

        // An empty URL, or any download or file-write failure, gives null.
        return null;
    }

    /// <summary>
    /// Generates the track information.
    /// </summary>
    /// <param name="release">The release.</param>
    /// <param name="media">The media type.</param>
    private List<PluginTrackInformation> GenerateTrackInformation(IRelease release, IMedium media, CancellationToken ct)
    {
        var trackList = new List<PluginTrackInformation>();

        // Numbers run from 1 in the medium's track order, and TotalTracks is that medium's count,
        // e.g. the third track on a 12-track disc becomes 3 of 12.
        var trackNumber = 1;
        foreach (var entry in media.Tracks)
        {
            if (ct.IsCancellationRequested)
            {
                throw new Exception("Process was cancelled.");
            }

            var externalIds = new Dictionary<PluginExternalIds, string>
            {
                {
                    PluginExternalIds.MusicbrainzTrackId, entry.Id.ToString()
                }
            };

            var track = new PluginTrackInformation
            {
                Label = release.LabelInfo?.FirstOrDefault()?.Label?.Name,
                Artist = entry.ArtistCredit?.First()?.Name,
                MultipleArtists = GetMultipleArtists(entry.ArtistCredit),
                Title = entry.Title,
                Isrc = entry.Recording?.Isrcs?.First(),
                CurrentTrack = trackNumber,
                TotalTracks = media.Tracks.Count,
                Album = release.Title,
                ExternalIds = externalIds,
                Genre = GetGenre(entry)
            };

            // Falls back to the release's first credited artist unless its id is
            // _musicBrainzDefaultVariousArtistsEntry; such tracks are left empty for the
            // album-artist pass in GetReleaseInformation.
            if (string.IsNullOrEmpty(track.Artist))
            {
                var artist = release.ArtistCredit?.First()?.Artist;
                if (artist != null && artist.Id != _musicBrainzDefaultVariousArtistsEntry)
                {
                    track.Artist = artist.Name;
                }
            }

            if (release.Date?.Year != null)
            {
                track.ReleaseYear = release.Date.Year.Value;
            }
            trackNumber++;

            // As on the album, CD numbers are only filled when the release has more than one
            // medium.
            if (release.Media.Count > 1)
            {
                track.CurrentCd = media.Position;
                track.TotalCds = release.Media.Count;
            }

            trackList.Add(track);
        }

        return trackList;
    }

    private string GetGenre(ITrack track)
    {
        if (track.Recording != null && track.Recording.Genres != null)
        {
            // Takes the first genre only; an empty genre list gives no genre.
            return track.Recording.Genres.FirstOrDefault()?.Name ?? string.Empty;
        }
        return string.Empty;
    }

    private List<PluginMultipleArtist> GetMultipleArtists(IReadOnlyList<INameCredit>? trackArtistCredit)
    {
        if (trackArtistCredit == null || trackArtistCredit.Count == 0)
        {
            return new();
        }

        var returnValue = new List<PluginMultipleArtist>();
        // Order numbers start at 0 and follow the credit order; the join phrase before an artist
        // (a MusicBrainz join phrase follows its artist) is stored as its artist function.
        int orderNumber = 0;
        string joinPhrase = string.Empty;
        // E.g. credits "A" with join phrase " feat. " followed by "B" give A (order 0, function
        // "") and B (order 1, function " feat. ").
        foreach (var artist in trackArtistCredit)
        {
            returnValue.Add(new PluginMultipleArtist
            {
                Artist = artist.Name,
                ArtistFunction = joinPhrase,
                OrderNumber = orderNumber
            });
            joinPhrase = artist.JoinPhrase;
            orderNumber++;
        }

        return returnValue;
    }
}
