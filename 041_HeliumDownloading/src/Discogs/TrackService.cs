/*
 * Fetches one release as JSON by its id, deserializes it into a TrackResponse and turns it into a
 * PluginAlbumInformation with a cover picture, a track list and artist and label details.
 * GetAlbumWithTrackInformation drives every step, and the order matters. GetAlbumInformation fills
 * the album-level year, artist and release type before GetTrackList copies them onto each track.
 * PostFillAlbumFields then needs the finished track list to count discs and tracks. One
 * DiscogsWebRequest instance serves both the JSON fetch and the picture download.
 */
using Helium.PluginEngine;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using BrateRix.Abstractions.Interfaces;
using System.Text.Json;

namespace Helium.Downloading.Discogs;
/// <summary>
/// Has no fields, so calls share no state; each call creates its own request object and its own
/// artist and label services.
/// </summary>
public class TrackService
{
    /// <summary>
    /// Fetch album and track information from a Discogs release.
    /// </summary>
    public async Task<PluginAlbumInformation> GetAlbumWithTrackInformation(string itemID, CancellationToken ct, IPluginHelpers pluginHelpers, int specificCd = -1)
    {
        // Passed to DownloadAlbumPicture, where true returns an empty picture path without
        // downloading anything.
        bool skipImageDownload = false;
        string releaseId = itemID;
        DiscogsWebRequest dwr = new DiscogsWebRequest();
        var content = await dwr.GetContent(releaseId);
        // An empty or whitespace response returns a new, unfilled album object instead of null or
        // an exception.
        if (string.IsNullOrWhiteSpace(content))
        {
            return new PluginAlbumInformation();
        }
        // The token is checked only here, after the fetch and before parsing; the later picture,
        // artist and label downloads do not check it.
        ct.ThrowIfCancellationRequested();
        // Case-insensitive matching lets JSON keys bind to the TrackResponse properties whatever
        // their casing.
        JsonSerializerOptions options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };
        // Malformed JSON makes the deserializer throw a JsonException, which leaves this method
        // unhandled.
        TrackResponse trackResponse = JsonSerializer.Deserialize<TrackResponse>(content, options)!;
        //General album information (artist, .ReleaseType);
        //External ids, Barcode, Label, Year
        PluginAlbumInformation albumInformation = GetAlbumInformation(trackResponse);
        // The first credited artist's id is stored on every track as MetaDBArtistId, or an empty
        // string when the release has no artists.
        string artistId = trackResponse.artists.Any() ? trackResponse.artists.First().id.ToString() : string.Empty;
        string releaseId2 = trackResponse.id.ToString();
        // Only the first series name is kept; a null or empty series list gives an empty string.
        string series = (trackResponse.series != null && trackResponse.series.Count() > 0) ? trackResponse.series.First().name : string.Empty;
        var images = GetImages(trackResponse);
        var imgList = images.Item1;
        var primaryIndex = images.Item2;
        // Yields a local temp file path, or an empty string when no image could be downloaded.
        albumInformation.PictureFile = await DownloadAlbumPicture(primaryIndex, skipImageDownload, imgList, dwr);
        // The year, artist and release type read here must already be set by GetAlbumInformation,
        // so that call has to come first.
        albumInformation.TrackList = GetTrackList(trackResponse, releaseId2, artistId, GetGenre(trackResponse), albumInformation.ReleaseYear, albumInformation.Artist, specificCd, albumInformation.ReleaseType, series);
        // Runs after the track list exists and before PostFillAlbumFields copies album values onto
        // the tracks.
        ExtractRemix(albumInformation, pluginHelpers);
        PostFillAlbumFields(albumInformation);
        // The artist and label requests run one after the other, and each result is null when the
        // release lists no artist or label.
        albumInformation.ArtistInformation = await DownloadArtistInformation(trackResponse);
        albumInformation.LabelInformation = await DownloadLabelInformation(trackResponse);
        return albumInformation;
    }

    private void ExtractRemix(PluginAlbumInformation albumInformation, IPluginHelpers pluginHelpers)
    {
        pluginHelpers.ExtractRemix(albumInformation);
    }

    /// <summary>
    /// Uses only the first label's resource_url and returns null when there are no labels or that
    /// URL is empty.
    /// </summary>
    private async Task<PluginLabelInformation?> DownloadLabelInformation(TrackResponse trackResponse)
    {
        string urlInfo = trackResponse.labels.Any() ? trackResponse.labels.First().resource_url : string.Empty;
        if (!string.IsNullOrEmpty(urlInfo))
        {
            LabelService label = new LabelService();
            return await label.GetLabelInformationFromURL(urlInfo);
        }
        return null;
    }

    /// <summary>
    /// Uses only the first artist's resource_url and returns null when there are no artists or that
    /// URL is empty.
    /// </summary>
    private async Task<PluginArtist?> DownloadArtistInformation(TrackResponse trackResponse)
    {
        string url = trackResponse.artists.Any() ? trackResponse.artists.First().resource_url : string.Empty;
        if (!string.IsNullOrEmpty(url))
        {
            ArtistService artist = new ArtistService();
            return await artist.GetArtistInformationFromURL(url);
        }

        return null;
    }

    /// <summary>
    /// Prefers the image marked primary and otherwise takes the largest by area. If a primary image
    /// exists but its URL is empty or its download fails, the method returns an empty string and
    /// tries no other image.
    /// </summary>
    private async Task<string> DownloadAlbumPicture(int primaryIndex, bool skipImageDownload, List<DiscogsImgHelper> imgList, DiscogsWebRequest dwr)
    {
        if (skipImageDownload)
        {
            return string.Empty;
        }
        string pictureFile;
        // Download the most suitable primary cover.
        if (primaryIndex >= 0)
        {
            /*
             * A primary image has been found, download it.
             */
            DiscogsImgHelper imgPrimary = imgList[primaryIndex];
            if (!string.IsNullOrEmpty(imgPrimary.SourceURL))
            {
                // The file goes into the system temp folder, named after the last segment of the
                // image URL.
                pictureFile = Path.GetTempPath() + Path.GetFileName(imgPrimary.SourceURL);
                if (await dwr.DownloadPicture(imgPrimary.SourceURL, pictureFile))
                {
                    return pictureFile;
                }
            }
        }
        else
        {
            // Starting below zero lets an image of area 0 still be chosen. The strict comparison
            // keeps the earlier image on ties: areas 360000, 250000 and 360000 pick index 0.
            int maximumImgSize = -1;
            int count = 0;
            foreach (DiscogsImgHelper img in imgList)
            {
                if (img.Size > maximumImgSize)
                {
                    maximumImgSize = img.Size;
                    primaryIndex = count;
                }
                count++;
            }
            // Still negative only when imgList is empty, so no download is attempted.
            if (primaryIndex >= 0)
            {
                DiscogsImgHelper imgMaximum = imgList[primaryIndex];
                if (!string.IsNullOrEmpty(imgMaximum.SourceURL))
                {
                    pictureFile = Path.GetTempPath() + Path.GetFileName(imgMaximum.SourceURL);
                    if (await dwr.DownloadPicture(imgMaximum.SourceURL, pictureFile))
                    {
                        return pictureFile;
                    }
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Matching is case-insensitive. Null input gives null through the conditional access, which
    /// falls to the discard arm, as does any other text such as "EP", giving Unknown.
    /// </summary>
    private PluginReleaseTypes GetReleaseType(string? data)
    {
        return (data?.ToLowerInvariant()) switch
        {
            "maxi-single" => PluginReleaseTypes.SingleCd,
            "single" => PluginReleaseTypes.SingleCd,
            "compilation" => PluginReleaseTypes.Compilation,
            "album" => PluginReleaseTypes.AlbumCd,
            _ => PluginReleaseTypes.Unknown,
        };
    }

    private PluginAlbumInformation GetAlbumInformation(TrackResponse item)
    {
        PluginAlbumInformation albumInformation = new PluginAlbumInformation();
        albumInformation.ReleaseYear = item.year;
        albumInformation.Title = item.title;
        // The dictionary is created here, so the release id is always present under
        // MetaDBReleaseId.
        albumInformation.ExternalIds = new Dictionary<PluginExternalIds, string>();
        //Get the Discogs Id for the specific release.
        albumInformation.ExternalIds[PluginExternalIds.MetaDBReleaseId] = item.id.ToString();
        if (item.genres != null && item.genres.Any())
        {
            albumInformation.Genre = string.Join(", ", item.genres);
        }
        if (item.styles != null && item.styles.Any())
        {
            albumInformation.Style = string.Join(", ", item.styles);
        }
        // Styles replace genres whenever any exist: genres ["Electronic"] with styles ["House",
        // "Techno"] give the album genre "House, Techno".
        if (!string.IsNullOrWhiteSpace(albumInformation.Style))
        {
            albumInformation.Genre = albumInformation.Style;
        }


        //Get the release type
        if (item.formats.Any())
        {
            //Just 1 description should be all fine.
            string? type = item.formats.First().Descriptions.FirstOrDefault();
            // Only the first description of the first format is read. A format with no
            // descriptions passes null and ends up as Unknown.
            albumInformation.ReleaseType = GetReleaseType(type);
        }
        //Get the Artist
        if (item.artists.Any())
        {
            albumInformation.Artist = DiscogsHelper.FixArtist(item.artists.First().name);
        }
        if (item.labels.Any())
        {
            // Catalog number and publisher come from the first label only.
            albumInformation.CatalogNumber = item.labels.First().catno;
            albumInformation.Publisher = item.labels.First().name;
        }
        albumInformation.Barcode = GetBarcode(item);

        //Get Involved People
        if (item.artists.Any())
        {
            // Every release artist is also added as an involved person, with its role text passed
            // through FixArtist as the role name; artists whose fixed name is empty are skipped.
            foreach (Artist artist in item.artists)
            {
                string personName = DiscogsHelper.FixArtist(artist.name);
                string personRole = artist.role;
                if (!string.IsNullOrEmpty(personName))
                {
                    albumInformation.InvolvedPeople.Add(new PluginInvolvedPerson(DiscogsHelper.FixArtist(personRole), personName));
                }
            }
        }

        return albumInformation;
    }

    /// <summary>
    /// Prefers a barcode whose description is "Scanned" and otherwise takes the first barcode
    /// identifier. For example, an unscanned barcode listed before a scanned one yields the scanned
    /// value.
    /// </summary>
    private string GetBarcode(TrackResponse item)
    {
        if (item.identifiers.Any())
        {
            StringComparison comparison = StringComparison.CurrentCultureIgnoreCase;
            // Both comparisons ignore case under the current culture.
            Identifier? first1 = item.identifiers.FirstOrDefault(x => x.type.Equals("Barcode", comparison) && x.description != null && x.description.Equals("Scanned", comparison));
            if (first1 is null)
            {
                first1 = item.identifiers.FirstOrDefault(x => x.type.Equals("Barcode", comparison));
            }
            if (first1 is null)
            {
                return string.Empty;
            }
            return first1.value;
        }
        return string.Empty;
    }

    /// <summary>
    /// The returned list keeps the order of item.images, so the returned index points at the same
    /// entry in both lists. Size is width times height.
    /// </summary>
    private (List<DiscogsImgHelper>, int) GetImages(TrackResponse item)
    {
        List<DiscogsImgHelper> images = new List<DiscogsImgHelper>();
        int primaryIndex = -1;
        if (!item.images.Any())
        {
            return (images, -1);
        }
        int imageIndex = 0;
        foreach (Image image in item.images)
        {
            int width = image.width;
            int height = image.height;
            //Check for the primary image. When found, its index is kept.
            if (image.type.Equals("primary", StringComparison.CurrentCultureIgnoreCase))
            {
                // If more than one image is marked primary, the last one wins.
                primaryIndex = imageIndex;
            }
            DiscogsImgHelper tmp = new DiscogsImgHelper
            {
                Size = (width * height),
                SourceURL = image.uri
            };
            images.Add(tmp);
            imageIndex++;
        }
        return (images, primaryIndex);
    }

    /// <summary>
    /// A track genre is a single value: the first style, else the first genre, with double quotes
    /// removed. Styles "House" and "Techno" give "House".
    /// </summary>
    private string GetGenre(TrackResponse item)
    {
        if (!item.styles.Any())
        {
            //Discogs styles are preferred as genre; fall back to the genres.
            if (!item.genres.Any())
            {
                return string.Empty;
            }
            return item.genres[0].Replace("\"", "");
        }

        return item.styles[0].Replace("\"", "");
    }

    /// <summary>
    /// Builds one track per tracklist entry, applies the disc filter, and returns the tracks in
    /// tracklist order.
    /// </summary>
    private List<PluginTrackInformation> GetTrackList(TrackResponse item, string releaseId, string artistId, string genre, int releaseYear, string artist, int specificCd, PluginReleaseTypes releaseType, string series)
    {
        List<PluginTrackInformation> results = new List<PluginTrackInformation>();
        foreach (Tracklist track in item.tracklist)
        {
            // A new dictionary per track keeps tracks from sharing one ExternalIds instance.
            Dictionary<PluginExternalIds, string> dictionary = new Dictionary<PluginExternalIds, string>();
            dictionary[PluginExternalIds.MetaDBReleaseId] = releaseId;
            dictionary[PluginExternalIds.MetaDBArtistId] = artistId;
            string dbDuration = track.duration;
            string pos = track.position.Trim();
            // Entries whose position is blank after trimming are dropped entirely.
            if (!string.IsNullOrEmpty(pos))
            {
                // The two outputs become CurrentTrack and CurrentCd below, and CurrentCd drives
                // both the disc filter and the disc totals in PostFillAlbumFields.
                DiscogsHelper.ParseTrackAndCd(pos, out var position, out var cd);
                //Getting the artists individually here.
                List<string> trackArtists = GetTrackArtists(track);
                // Falls back to the first release artist's raw name, which is not passed through
                // FixArtist.
                if (trackArtists is null || !trackArtists.Any())
                {
                    Artist? stdArtist = item.artists.FirstOrDefault();
                    if (stdArtist != null)
                    {
                        trackArtists = [ stdArtist.name ];
                    }
                }
                // Artist joins the per-artist strings with spaces, so "X &" and "Y" become "X &
                // Y".
                PluginTrackInformation item2 = new PluginTrackInformation
                {
                    Title = track.title.Trim(),
                    ExternalIds = dictionary,
                    Duration = DateTimeParser.DurationToSeconds(dbDuration),
                    Genre = genre,
                    ReleaseYear = releaseYear,
                    CurrentCd = cd,
                    CurrentTrack = position,
                    Artist = trackArtists.Any()
                             ? string.Join(" ", trackArtists.ToArray())
                             : string.Empty,
                    ReleaseType = releaseType,
                    PartOfSeries = series
                };
                // GetExtraArtists reads item2.Artist for existing markers and adds involved
                // persons to item2, so the track must be built first.
                List<string> extraArtists = GetExtraArtists(item, item2);
                if (extraArtists.Any())
                {
                    item2.Artist = item2.Artist + " " + DiscogsHelper.GenericListToCsv(extraArtists);
                }
                item2.Artist = item2.Artist.Trim();
                // Removes a single trailing comma, which the last artist gets when it has no role
                // or join text and the track has several artists.
                if (item2.Artist.EndsWith(","))
                {
                    item2.Artist = item2.Artist.Remove(item2.Artist.Length - 1, 1);
                }
                // A value of -1 keeps every disc; zero or above keeps only tracks whose CurrentCd
                // matches, and any other negative value keeps none.
                if (specificCd == -1)
                {
                    results.Add(item2);
                }
                else if (specificCd > -1 && item2.CurrentCd == specificCd)
                {
                    results.Add(item2);
                }
            }
        }
        return results;
    }

    /// <summary>
    /// Each string is the fixed name followed by the role, else the join text, else a comma when
    /// there are several artists. For example, X with join "&amp;" and Y with nothing give "X
    /// &amp;" and "Y ,".
    /// </summary>
    private List<string> GetTrackArtists(Tracklist item)
    {
        List<string> results = new List<string>();
        if (item.artists != null && item.artists.Any())
        {
            foreach (Artist artist in item.artists)
            {
                string artistName = artist.name;
                string join = artist.role.Trim();
                if (join == string.Empty)
                {
                    join = artist.join.Trim();
                }
                if (join == string.Empty && item.artists.Count() > 1)
                {
                    join = ",";
                }
                string combo = DiscogsHelper.FixArtist(artistName) + " " + join;
                combo = combo.Trim();
                results.Add(combo);
            }
        }

        return results;
    }

    /// <summary>
    /// Applies the same name and separator rules as GetTrackArtists to the release-level artists.
    /// </summary>
    private List<string> GetArtists(TrackResponse item)
    {
        List<string> results = new List<string>();
        if (item.artists.Any())
        {
            foreach (Artist artist in item.artists)
            {
                string artistName = artist.name;
                string join = artist.role.Trim();
                if (join == string.Empty)
                {
                    join = artist.join.Trim();
                }
                if (join == string.Empty && item.artists.Count() > 1)
                {
                    join = ",";
                }
                string combo = DiscogsHelper.FixArtist(artistName) + " " + join;
                combo = combo.Trim();
                results.Add(combo);
            }
        }
        return results;
    }

    /// <summary>
    /// Reads the release-level extra artists, so every track gets the same credits. Presenter,
    /// featuring and vocals roles become text returned for the track artist; other allowed roles
    /// become involved persons on the track.
    /// </summary>
    private List<string> GetExtraArtists(TrackResponse item, PluginTrackInformation trk)
    {
        List<string> results = new List<string>();
        if (item.extraartists == null)
        {
            return results;
        }
        foreach (Extraartist artist in item.extraartists)
        {
            string artistName = artist.name;
            string role = artist.role.Trim();
            if (DiscogsHelper.AllowedRole(role))
            {
                bool addToArtist = false;
                string tmpRole = string.Empty;
                // Role names are compared after converting to lower case, so "Presenter" and
                // "presenter" match.
                if (role.ToLowerInvariant() == "presenter")
                {
                    addToArtist = true;
                    // The presenter is added with a "pres." prefix only when the artist text does
                    // not already contain a presents marker.
                    if (trk.Artist.ToLowerInvariant().IndexOf("presents") < 0 && trk.Artist.ToLowerInvariant().IndexOf("pres") < 0 && trk.Artist.ToLowerInvariant().IndexOf("pres.") < 0 && trk.Artist.ToLowerInvariant().IndexOf("present") < 0 && trk.Artist.ToLowerInvariant().IndexOf("present.") < 0)
                    {
                        tmpRole = "pres.";
                    }
                }
                else if (role.ToLowerInvariant() == "featuring")
                {
                    addToArtist = true;
                    // As with presenter, a featuring credit is appended with a "feat." prefix only
                    // when the artist text does not already contain a featuring marker.
                    if (trk.Artist.ToLowerInvariant().IndexOf("featuring") < 0 && trk.Artist.ToLowerInvariant().IndexOf("feat") < 0 && trk.Artist.ToLowerInvariant().IndexOf("feat.") < 0 && trk.Artist.ToLowerInvariant().IndexOf("feature") < 0)
                    {
                        tmpRole = "feat.";
                    }
                }
                else if (role.ToLowerInvariant() == "vocals")
                {
                    addToArtist = true;
                    // Vocals always adds a name to the track artist, prefixed with "feat.", and
                    // only when that name differs from the whole current artist text.
                    tmpRole = "feat.";
                }
                else
                {
                    // Any other allowed role is kept with its own text and ends up as an involved
                    // person.
                    tmpRole = role;
                }
                // Presenter or featuring credits whose marker is already in the artist text reach
                // here with an empty prefix, so they are added neither to the artist text nor as
                // involved persons.
                if (tmpRole != string.Empty)
                {
                    if (addToArtist)
                    {
                        // A name equal to the whole artist text is skipped, ignoring case: artist
                        // "X" with extra credit X adds nothing, while "X & Y" gains "feat. X".
                        if (!trk.Artist.Equals(artistName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            results.Add(tmpRole + " " + DiscogsHelper.FixArtist(artistName));
                        }
                    }
                    else
                    {
                        trk.InvolvedPersons.Add(new PluginInvolvedPerson(DiscogsHelper.FixArtist(tmpRole), DiscogsHelper.FixArtist(artistName)));
                    }
                }
            }
        }
        return results;
    }

    /// <summary>
    /// Counts the tracks on the given disc and falls back to the whole track list when none match.
    /// </summary>
    private int GetTotalTracksForCd(int cd, PluginAlbumInformation albumInformation)
    {
        int tot = albumInformation.TrackList.Count(x => x.CurrentCd == cd);
        if (tot > 0)
        {
            return tot;
        }
        return albumInformation.TrackList.Count;
    }

    /// <summary>
    /// Fills empty track fields from album values and derives track and disc totals. It must run
    /// after TrackList is assigned.
    /// </summary>
    private void PostFillAlbumFields(PluginAlbumInformation albumInformation)
    {
        int maxCD = 0;
        if (string.IsNullOrEmpty(albumInformation.Publisher))
        {
            // An album without a publisher takes the first track's label, or an empty string when
            // there are no tracks.
            albumInformation.Publisher = albumInformation.TrackList.Any() ? albumInformation.TrackList.First().Label : string.Empty;
        }
        //Copy album level values (label, catalog number, title, album artist) to tracks that lack them.
        foreach (PluginTrackInformation trk in albumInformation.TrackList)
        {
            if (string.IsNullOrEmpty(trk.Label))
            {
                trk.Label = albumInformation.Publisher;
            }
            if (string.IsNullOrEmpty(trk.CatalogNumber))
            {
                trk.CatalogNumber = albumInformation.CatalogNumber;
            }
            if (string.IsNullOrEmpty(trk.Album))
            {
                trk.Album = albumInformation.Title;
            }
            if (string.IsNullOrEmpty(trk.AlbumArtist))
            {
                trk.AlbumArtist = albumInformation.AlbumArtist;
            }
            if (trk.CurrentCd > maxCD)
            {
                maxCD = trk.CurrentCd;
            }
            // Only tracks without a positive total are filled: with 10 tracks on disc 1 and 8 on
            // disc 2, each track gets 10 or 8.
            if (trk.TotalTracks <= 0)
            {
                //will search for the total tracks into the specific CD number.
                trk.TotalTracks = GetTotalTracksForCd(trk.CurrentCd, albumInformation);
            }
        }
        //The number of CDs is taken from the tracklist info, not from the release title.
        if (maxCD > 0)
        {
            foreach (PluginTrackInformation trk in albumInformation.TrackList)
            {
                trk.TotalCds = maxCD;
            }
            albumInformation.TotalCDs = maxCD;
            // With a single disc requested, say disc 2, the list holds only disc 2, so both
            // TotalCDs and CurrentCD become 2.
            albumInformation.CurrentCD = (albumInformation.TrackList.Any() ? albumInformation.TrackList.First().CurrentCd : 0);
        }
    }
}
