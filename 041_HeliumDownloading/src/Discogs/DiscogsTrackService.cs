/*
 * Downloads one Discogs release as JSON and turns it into a PluginAlbumInformation with album
 * fields, a cover picture saved to the temp folder, a track list and, optionally, artist and label
 * details. GetAlbumWithTrackInformation drives the work: GetAlbumInformation fills album-level
 * values, GetTrackList builds the tracks from those values, the plugin helpers extract remixes,
 * and PostFillAlbumFields then copies album values onto every track and settles the disc totals.
 * Disc numbers come from up to three sources in turn: disc numbers parsed from track positions,
 * heading rows, and restarts of position 1. The static ActiveUrl is shared by every instance and
 * is overwritten at the start of each call.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using Helium.Abstractions.Models;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using BrateRix.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces;
using DiscogsPlugin;
using DiscogsPlugin.Types;

namespace Helium.Downloading.Discogs;

public class DiscogsTrackService
{
    /// <summary>
    /// Property names match case-insensitively and use camelCase; only the release deserialization
    /// uses these options.
    /// </summary>
    private readonly JsonSerializerOptions _jsonSerializerOptions = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    /// <summary>
    /// Static, so it holds the item of whichever call started most recently, across all instances;
    /// each call also copies it into the logger.
    /// </summary>
    public static string? ActiveUrl { get; set; }

    /// <summary>
    /// A specificCd of -1 keeps every track, and any other value keeps only tracks whose CurrentCd
    /// equals it. skipArtistAndLabel avoids the two extra requests for artist and label. Empty
    /// content or JSON that cannot be read gives an empty PluginAlbumInformation, with no
    /// ResourceUrl set.
    /// </summary>
    public async Task<PluginAlbumInformation> GetAlbumWithTrackInformation(string itemId, CancellationToken cancellationToken,
        IPluginHelpers pluginHelpers, IExtendedLogging extendedLogging, bool skipArtistAndLabel, int specificCd = -1)
    {
        ActiveUrl = itemId;
        extendedLogging.ActiveUrl = ActiveUrl;
        // itemId is passed straight through as the request target; empty or whitespace content
        // ends the call with an empty result.
        var json = await DiscogsWebRequest.GetContent(itemId, null);
        if (string.IsNullOrWhiteSpace(json))
        {
            return new PluginAlbumInformation();
        }

        // The token is checked only here, after the download; the steps below do not observe it.
        cancellationToken.ThrowIfCancellationRequested();

        TrackResponse? trackResponse = null;
        // Any deserialization exception is swallowed, so malformed JSON ends up as null and is
        // handled by the check below.
        try
        {
            trackResponse = JsonSerializer.Deserialize<TrackResponse?>(json, _jsonSerializerOptions);
        }
        catch (Exception)
        {
        }

        if (trackResponse is null)
        {
            return new PluginAlbumInformation();
        }

        // Only the first format decides vinyl. GetTrackList keeps vinyl positions as written
        // instead of passing them through FormatPosition.
        var format = trackResponse.formats?.FirstOrDefault();
        var isVinyl = format is not null && format.Name.Equals("vinyl", StringComparison.CurrentCultureIgnoreCase);
        PluginAlbumInformation albumInformation = GetAlbumInformation(trackResponse);
        // The first release artist's id becomes the default DiscogsArtistId for tracks; with no
        // artists it is empty.
        string artistId = trackResponse.artists.Length > 0 ? trackResponse.artists.First().id.ToString() : string.Empty;
        string releaseId = trackResponse.id.ToString();
        // Only the first series name is used, and it is also stamped on every track as
        // PartOfSeries.
        string series = trackResponse.series is not null && trackResponse.series.Length > 0
            ? trackResponse.series.First().name
            : string.Empty;
        albumInformation.Series = series;

        (List<DiscogsImgHelper> imgList, int primaryIndex) = GetImages(trackResponse);

        //get the track list
        albumInformation.PictureFile = await DownloadAlbumPicture(primaryIndex, false, imgList);
        // This must follow GetAlbumInformation, because the track list takes its ReleaseYear and
        // ReleaseType from it. The picture call passes false for skipping, so a download is always
        // attempted.
        albumInformation.TrackList = GetTrackList(trackResponse, releaseId, artistId, GetGenre(trackResponse), albumInformation.ReleaseYear,
            specificCd, albumInformation.ReleaseType, series, isVinyl);
        // Runs before PostFillAlbumFields, so remix handling works on the track list before album
        // values are copied onto the tracks.
        ExtractRemix(albumInformation, pluginHelpers);
        // Must run after the track list exists: it copies album values onto tracks and recomputes
        // the disc totals from them.
        PostFillAlbumFields(albumInformation);

        // Artist and label each cost a separate request, made one after the other.
        if (!skipArtistAndLabel)
        {
            albumInformation.ArtistInformation = await DownloadArtistInformation(trackResponse);
            albumInformation.LabelInformation = await DownloadLabelInformation(trackResponse);
        }
        
        albumInformation.ResourceUrl = itemId;
        return albumInformation;
    }

    /// <summary>
    /// Delegates unchanged to the plugin helpers, which edit the album in place.
    /// </summary>
    private static void ExtractRemix(PluginAlbumInformation albumInformation, IPluginHelpers pluginHelpers)
    {
        pluginHelpers.ExtractRemix(albumInformation);
    }

    private static async Task<PluginLabelInformation?> DownloadLabelInformation(TrackResponse? trackResponse)
    {
        // Uses only the first label's resource_url. A null response makes the comparison false, so
        // the URL is empty and the method returns null.
        var labelurl = trackResponse?.labels.Length > 0 ? trackResponse.labels.First().resource_url : string.Empty;
        if (!string.IsNullOrEmpty(labelurl))
        {
            DiscogsLabelService labelService = new();
            return await labelService.GetLabelInformationFromURL(labelurl);
        }

        return null;
    }

    private static async Task<PluginArtist?> DownloadArtistInformation(TrackResponse? trackResponse)
    {
        // Uses only the first release artist's resource_url; returns null when there is no URL.
        var artistURL = trackResponse?.artists.Length > 0 ? trackResponse.artists.First().resource_url : string.Empty;
        if (!string.IsNullOrEmpty(artistURL))
        {
            DiscogsArtistService artistService = new(null);
            return await artistService.GetArtistInformationFromURL(artistURL);
        }

        return null;
    }

    /// <summary>
    /// With a primary image, only that image is tried, and a failed download gives an empty string
    /// with no fallback. Without one, the last image whose Size is above -1 is chosen. Sizes are
    /// width times height, so for sizes 0, 360000 and 250000 the third image is picked. The file
    /// goes to the temp folder under the URL's file name.
    /// </summary>
    private static async Task<string> DownloadAlbumPicture(int primaryIndex, bool skipImageDownload,
        List<DiscogsImgHelper> imgList)
    {
        if (skipImageDownload)
        {
            return string.Empty;
        }

        string pictureFile;

        if (primaryIndex >= 0)
        {
            var imgHelper = imgList[primaryIndex];
            if (!string.IsNullOrEmpty(imgHelper.SourceURL))
            {
                // The file name is the text after the URL's last path separator, placed directly
                // in the temp folder; Path.GetTempPath returns the folder with a trailing
                // separator.
                pictureFile = Path.GetTempPath() +
                              Path.GetFileName(imgHelper.SourceURL);
                if (await DiscogsWebRequest.DownloadPicture(imgHelper.SourceURL, pictureFile, null))
                {
                    return pictureFile;
                }
            }
        }
        else
        {
            var index = 0;
            foreach (var item in imgList)
            {
                // The index is overwritten on every match instead of stopping, so the last
                // qualifying image wins.
                if (item.Size > -1)
                {
                    primaryIndex = index;
                }

                index++;
            }

            if (primaryIndex >= 0)
            {
                var imgHelper = imgList[primaryIndex];
                if (!string.IsNullOrEmpty(imgHelper.SourceURL))
                {
                    pictureFile = Path.GetTempPath() +
                                  Path.GetFileName(imgHelper.SourceURL);
                    if (await DiscogsWebRequest.DownloadPicture(imgHelper.SourceURL, pictureFile, null))
                    {
                        return pictureFile;
                    }
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Maps one format description, ignoring case, to a release type. Null or unknown text gives
    /// Unknown, which callers treat as "no match".
    /// </summary>
    private static PluginReleaseTypes GetReleaseType(string? data)
    {
        // Lower-casing is invariant, so the match does not depend on the current culture. Single
        // and maxi-single share a type, and the audio file formats all map to Digital.
        return data?.ToLowerInvariant() switch
        {
            "maxi-single" => PluginReleaseTypes.SingleMaxi,
            "single" => PluginReleaseTypes.SingleMaxi,
            "compilation" => PluginReleaseTypes.Compilation,
            "sampler" => PluginReleaseTypes.Sampler,
            "album" => PluginReleaseTypes.Album,
            "ep" => PluginReleaseTypes.EP,
            "mp3" => PluginReleaseTypes.Digital,
            "flac" => PluginReleaseTypes.Digital,
            "wav" => PluginReleaseTypes.Digital,
            "wave" => PluginReleaseTypes.Digital,
            _ => PluginReleaseTypes.Unknown
        };
    }

    /// <summary>
    /// Builds album-level fields only; the track list is added later by the caller. A null response
    /// gives an empty object.
    /// </summary>
    private static PluginAlbumInformation GetAlbumInformation(TrackResponse? item)
    {
        if (item is null)
        {
            return new PluginAlbumInformation();
        }

        var albumInformation = new PluginAlbumInformation()
        {
            ReleaseYear = item.year,
            Title = item.title,
            ExternalIds = new Dictionary<PluginExternalIds, string>()
            {
                { PluginExternalIds.DiscogsReleaseId, item.id.ToString() }
            }
        };

        if (item.genres is not null && item.genres.Length > 0)
        {
            albumInformation.Genre = string.Join(";", item.genres);
        }

        if (item.styles is not null && item.styles.Length > 0) //same as discogs_tagger when styles are given use the styles as genre.
        {
            albumInformation.Style = string.Join(";", item.styles);
        }

        // Styles replace genres whenever present. For genres ["Electronic"] and styles
        // ["House","Techno"], Genre becomes "House;Techno".
        if (!string.IsNullOrWhiteSpace(albumInformation.Style))
        {
            albumInformation.Genre = albumInformation.Style;
        }

        // Only the first format is examined. The first description that maps to a known type wins,
        // so ["LP","Album","Compilation"] gives Album.
        if (item.formats is not null && item.formats.Length > 0)
        {
            var front = item.formats.First();
            if (front.Descriptions is not null)
            {
                foreach (string? desc in front.Descriptions)
                {
                    if (GetReleaseType(desc) != PluginReleaseTypes.Unknown)
                    {
                        albumInformation.ReleaseType = GetReleaseType(desc);
                        break;
                    }
                }
            }
        }

        if (item.artists is not null && item.artists.Length > 0)
        {
            // The album artist comes only from the first release artist, cleaned by FixArtist.
            albumInformation.Artist = DiscogsHelper.FixArtist(item.artists.First().name);
        }

        // Catalog number and publisher come from the first label only; an empty publisher is
        // filled later from the tracks in PostFillAlbumFields.
        if (item.labels is not null && item.labels.Length > 0)
        {
            albumInformation.CatalogNumber = item.labels.First().catno;
            albumInformation.Publisher = item.labels.First().name;
        }

        albumInformation.Barcode = GetBarcode(item);

        // Every release artist whose cleaned name is non-empty becomes an involved person, with
        // its role also passed through FixArtist.
        if (item.artists is not null && item.artists.Length > 0)
        {
            foreach (Artist? art in item.artists)
            {
                var invInvName = DiscogsHelper.FixArtist(art.name);
                var role = art.role;
                if (!string.IsNullOrEmpty(invInvName))
                {
                    albumInformation.InvolvedPersons.Add(new PluginInvolvedPerson(DiscogsHelper.FixArtist(role), invInvName));
                }
            }
        }

        return albumInformation;
    }

    /// <summary>
    /// Prefers a Barcode identifier described as Scanned, otherwise the first Barcode, and gives an
    /// empty string when there is none. For [Barcode "Text", Barcode "Scanned"] the second value is
    /// returned. identifiers is read without a null check.
    /// </summary>
    private static string GetBarcode(TrackResponse item)
    {
        if (item.identifiers.Length > 0)
        {
            Identifier? ident =
                item.identifiers.FirstOrDefault(x => x.type.Equals("Barcode", StringComparison.CurrentCultureIgnoreCase)
                                                     && x.description is not null && x.description.Equals("Scanned",
                                                         StringComparison.CurrentCultureIgnoreCase));

            if (ident == null)
            {
                ident =
                    item.identifiers.FirstOrDefault(x =>
                        x.type.Equals("Barcode", StringComparison.CurrentCultureIgnoreCase));
            }

            return ident == null ? string.Empty : ident.value;
        }

        return string.Empty;
    }

    /// <summary>
    /// Produces one helper per image in the original order, so primaryIndex indexes imgList
    /// directly. If several images are primary, the last one's index is kept; -1 means none.
    /// </summary>
    private static (List<DiscogsImgHelper> imgList, int primaryIndex) GetImages(TrackResponse item)
    {
        List<DiscogsImgHelper> imgList = new();
        var primaryIndex = -1;
        if (item.images.Length == 0)
        {
            return (imgList, -1);
        }

        var idx = 0;
        foreach (Image img in item.images)
        {
            var width = img.width;
            var height = img.height;
            if (img.type.Equals("primary", StringComparison.CurrentCultureIgnoreCase))
            {
                primaryIndex = idx;
            }

            DiscogsImgHelper imgHelper = new()
            {
                Size = width * height,
                SourceURL = img.uri
            };
            imgList.Add(imgHelper);
            idx++;
        }

        return (imgList, primaryIndex);
    }

    /// <summary>
    /// Same preference as the album genre: joined styles when any exist, else joined genres; null
    /// genres give an empty string.
    /// </summary>
    private static string GetGenre(TrackResponse item)
    {
        if (item.styles is not null && item.styles.Length > 0)
        {
            return string.Join(";", item.styles);
        }

        if (item.genres is not null)
        {
            return string.Join(";", item.genres);
        }

        return string.Empty;
    }

    /// <summary>
    /// If no cd is given, the best is to guess how many total cds are available
    /// Normal case, position has a cd number at the start of the string, B1 -> cd 2, track 1,
    /// (A,B,C Or D doesn't matter) we Just take the hightst number...
    /// But sometimes there are release found which has only A1..A99, these are often released as 1 cd,
    /// so we assume that when we did not get anything back from compilation.TotalCD.
    /// </summary>
    /// <returns></returns>
    private static int GetTotalCDs(TrackResponse item)
    {
        //first we try to guess the cd number from the position tag...
        var discCount = 0;
        // Keeps the highest disc number that ParseTrackAndCd yields for any trimmed track or
        // sub-track position; 0 means no position produced one.
        foreach (var track in item.tracklist)
        {
            DiscogsHelper.ParseTrackAndCd(track.position.Trim(), out int cd, out int _);
            if (cd > discCount)
            {
                discCount = cd;
            }

            if (track.sub_tracks is null)
            {
                continue;
            }

            foreach (var sub in track.sub_tracks)
            {
                DiscogsHelper.ParseTrackAndCd(sub.position.Trim(), out int subcd, out int _);
                if (subcd > discCount)
                {
                    discCount = subcd;
                }
            }
        }

        return discCount;
    }

    /// <summary>
    /// Keeps the highest disc number that ParseCdFromHeading yields for heading rows; 0 when there
    /// are none or none parse.
    /// </summary>
    private static int GetTotalCDsFromHeading(TrackResponse item)
    {
        int disccount = 0;
        foreach (var track in item.tracklist)
        {
            if (track.type_.Equals("heading", StringComparison.CurrentCultureIgnoreCase))
            {
                var curcd = DiscogsHelper.ParseCdFromHeading(track.title);
                if (curcd > disccount)
                {
                    disccount = curcd;
                }
            }
        }

        return disccount;
    }

    private static string FormatPosition(string trackNumber)
    {
        var trackNumberUpper = trackNumber.ToUpperInvariant();
        switch (trackNumberUpper) // edge case Roman number as tracknumber
        {
            case "I":
            case "II":
            case "III":
            case "IV":
                return trackNumberUpper.Length switch
                {
                    1 => "1",
                    2 => trackNumberUpper.Equals("II") ? "2" : "4",
                    3 => trackNumberUpper.Equals("III") ? "3" : "1",
                    _ => throw new Exception("Unexpected case")
                };
            case "V":
            case "VI":
            case "VII":
            case "VIII":
                return trackNumberUpper.Length switch
                {
                    1 => "5",
                    2 => trackNumberUpper.Equals("VI") ? "6" : "9",
                    3 => trackNumberUpper.Equals("VII") ? "7" : "1",
                    4 => "8",
                    _ => throw new Exception("Unexpected case")
                };
            case "X":
            case "XI":
                return trackNumberUpper.Length switch
                {
                    1 => "10",
                    2 => trackNumberUpper.Equals("XI") ? "11" : "1",
                    _ => throw new Exception("Unexpected case")
                };
        }

        // Cuts everything from the first dot only when the text after it is not an integer.
        // "13-8.a" becomes "13-8", while "13-8.3" is kept, because "3" parses.
        if (trackNumber.Contains('-') && trackNumber.Contains('.')) // edge case 13- 8.3 ... remove the .3
        {
            int pos = trackNumber.IndexOf('.');
            if (!int.TryParse(trackNumber.Substring(pos + 1), out _))
            {
                trackNumber = trackNumber.Substring(0, pos);
            }
        }

        // Drops a single trailing non-digit: "12a" becomes "12" and "1ab" becomes "1a", while "A"
        // becomes empty and is later skipped as an empty position.
        if (!string.IsNullOrEmpty(trackNumber) && !char.IsDigit(trackNumber[trackNumber.Length - 1]))
        {
            trackNumber = trackNumber.Substring(0, trackNumber.Length - 1);
        }

        return trackNumber;
    }

    /// <summary>
    /// The disc inference below writes current_cd into item.tracklist itself. Copies of the
    /// non-heading, non-video rows are then turned into tracks. Rows sharing the previous row's
    /// position are merged into the previous track, empty and video/DVD positions are skipped, and
    /// specificCd filters the result.
    /// </summary>
    private static List<PluginTrackInformation> GetTrackList(TrackResponse item, string releaseId, string artistId, string genre,
        int releaseYear, int specificCd, PluginReleaseTypes releaseType, string series, bool isVinyl)
    {
        //create the List...
        List<PluginTrackInformation> retValue = new();
        // The first source is disc numbers parsed from the positions themselves.
        var totalCds = GetTotalCDs(item);

        if (totalCds <= 0) //did not get the total cds, so just maybe they are in a heading...
        {
            // Each non-video row takes the disc of the latest heading before it; rows before the
            // first heading get -1, and heading rows keep their value.
            totalCds = GetTotalCDsFromHeading(item);
            if (totalCds > 0) //get the cd from the heading, when multiple tracks follow..
            {
                var curCd = -1;
                foreach (var track in item.tracklist)
                {
                    if (track.type_.Equals("heading", StringComparison.CurrentCultureIgnoreCase))
                    {
                        curCd = DiscogsHelper.ParseCdFromHeading(track.title);
                    }
                    else
                    {
                        if (!track.position.Equals("video", StringComparison.CurrentCultureIgnoreCase))
                        {
                            track.current_cd = curCd;
                        }
                    }
                }
            }
        }

        // Each time the numeric position is 1, a new disc starts. For example, positions 1,2,3,1,2
        // give discs 1,1,1,2,2, and 1,1 gives discs 1,2. Positions that are not plain numbers keep
        // their current_cd. More than one disc counted this way becomes the total.
        if (totalCds <= 0) //still no total cds... so we just look for A1 start and increase... evey time A1 is seen, add a 1.. B1 starts with 2 up to F for example
        {
            // lastTrack starts at -1, so a first position of 1 opens disc 1. Heading and video
            // rows are skipped and do not break the sequence.
            var curCd = 0;
            var lastTrack = -1;
            foreach (var track in item.tracklist)
            {
                if (track.type_.Equals("heading", StringComparison.CurrentCultureIgnoreCase) ||
                    track.position.Equals("video", StringComparison.CurrentCultureIgnoreCase))
                {
                    continue; //skip headings..
                }

                if (int.TryParse(track.position.Trim(), out int nTrk)) //get the numeric value of the track position!
                {
                    if (lastTrack != nTrk)
                    {
                        lastTrack = nTrk;
                        if (lastTrack == 1)
                        {
                            curCd++;
                        }
                    }
                    else if (lastTrack == nTrk && nTrk == 1)
                    {
                        curCd++;
                    }

                    track.current_cd = curCd;
                }
            }

            // A single restart leaves totalCds non-positive, so the loop below turns disc 1 into
            // 0.
            if (curCd > 1)
            {
                totalCds = curCd;
            }
        }

        //artifical cd bulk set to zero when only a single cd is needed
        foreach (var track in item.tracklist)
        {
            if (track.type_.Equals("heading", StringComparison.CurrentCultureIgnoreCase) || track.position.Equals("video", StringComparison.CurrentCultureIgnoreCase))
            {
                continue;
            }

            // A release with at most one disc gets disc 0, which means no disc number.
            if (track.current_cd == 1 && totalCds <= 1)
            {
                track.current_cd = 0;
            }
        }

        // Copies go into new objects, so position edits below leave item.tracklist alone. Vinyl
        // positions are only trimmed, so FormatPosition's rewriting does not apply to them.
        List<Tracklist> tempTracklist = new();
        foreach (var track in item.tracklist) //clone the Tracklist, and copy main artist to track when needed.
        {
            if (!track.type_.Equals("heading", StringComparison.CurrentCultureIgnoreCase) &&
                !track.position.Equals("video", StringComparison.CurrentCultureIgnoreCase))
            {
                //skip headings..
                //also remove all dots from the tracks,  A.1 to A1, for A.1 to 1A B.2 to 2B
                tempTracklist.Add(new Tracklist()
                {
                    artists = track.artists ?? item.artists,
                    position = isVinyl ? track.position.Trim() : FormatPosition(track.position).Trim(),
                    duration = track.duration,
                    extraartists = track.extraartists,
                    title = track.title,
                    type_ = track.type_,
                    sub_tracks = track.sub_tracks,
                    current_cd = track.current_cd
                });
            }
        }

        // Holds the previous row's patched position. Rows skipped by the blacklist check leave it
        // unchanged, because they continue before the update at the end of the loop.
        var strLast = string.Empty;
        foreach (var track in tempTracklist)
        {
            // Each track gets its own dictionary, starting with the release id.
            Dictionary<PluginExternalIds, string> extIds = new()
            {
                //SOME Base stuff
                { PluginExternalIds.DiscogsReleaseId, releaseId }
            };

            // Either branch of the comparison yields the first track artist's id. The release
            // artist id is used only when the row and the release both have no artists.
            if (track.artists?.FirstOrDefault() is { } firstArtist)
            {
                extIds[PluginExternalIds.DiscogsArtistId] = firstArtist.id.ToString() == artistId
                    ? artistId
                    : firstArtist.id.ToString();
            }
            else
            {
                extIds[PluginExternalIds.DiscogsArtistId] = artistId;
            }

            var duration = track.duration;
            string pos = track.position; //we must patch the pos!

            // Takes the two values ParseTrackAndCd gives for the previous position, adds one to
            // the second, and builds "a-b" and "ab". If the current position equals "ab", it is
            // rewritten to "a-b". Suppose the parse gives 11 and 1: "112" becomes "11-2".
            if (strLast.Contains('-') && pos.IndexOf('-') < 0) //edge case big boudoir 10a, 10b 11-a, 11-b
            {
                DiscogsHelper.ParseTrackAndCd(strLast, out int Trk, out int Cd);
                Cd++;
                var strTempFix = $"{Trk}-{Cd}";
                var strTempFix2 = $"{Trk}{Cd}";
                if (pos.Equals(strTempFix2))
                {
                    pos = strTempFix;
                }
            }

            //handling double named position..
            if (pos.Equals(strLast) && retValue.Count > 0)
            {
                // Very traditional case, 2 files sharing the same position.. so make Title title1/title2 and artist as artist1/artist2. does not work good for artists, but well...
                var curTrack = retValue[retValue.Count - 1];
                curTrack.Title = curTrack.Title + "/" + track.title.Trim();
                List<string> art = GetTrackArtists(track);
                var strArt = art.Count > 0 ? string.Join(" ", art.ToArray()) : string.Empty;
                curTrack.Artist = curTrack.Artist + "/" + strArt;
            }
            else
            {
                // With no track artists, the raw first release artist name is used, without
                // FixArtist.
                List<string> art = GetTrackArtists(track);
                if (art is null || art.Count == 0)
                {
                    var artFirst = item.artists?.FirstOrDefault();
                    if (artFirst != null)
                    {
                        
                        art = new List<string>(1) { artFirst.name };
                    }
                }

                var strArt = art is not null && art.Count > 0 ? string.Join(" ", art.ToArray()) : string.Empty;

                // Track artists seed the list, and release-level extraartists with artist roles
                // are added unless the same name (ignoring case) and id are already there.
                MultipleArtists multipleArtists = GetMultipleArtists(track.artists);
                List<ExtraArtist> extraArtists = GetExtraArtists(item, strArt);

                if (extraArtists.Count > 0)
                {
                    foreach (var artist in extraArtists)
                    {
                        var foundArtist = multipleArtists.Items.FirstOrDefault(x =>
                            x.Artist.Equals(artist.Name, StringComparison.OrdinalIgnoreCase) &&
                            x.DiscogsArtistId.Equals(artist.DiscogsId));
                        if (foundArtist != null)
                        {
                            continue;
                        }

                        multipleArtists.AddItem(artist.Role, artist.Name, artist.Name, artist.DiscogsId);
                    }
                }

                // A row with sub-tracks is kept even when its own position is empty.
                var hasSubTracks = track.sub_tracks is not null && track.sub_tracks.Length > 0;

                //parse track and current cd....
                if (string.IsNullOrWhiteSpace(pos) && !hasSubTracks ||
                    IsBlacklistedPosition(pos)) //no empty and also no tracks with no position given.. those are sometimes given..
                {
                    continue;
                }

                // Parsed from the patched position, so a rewrite such as "11-2" feeds the disc and
                // track numbers.
                DiscogsHelper.ParseTrackAndCd(pos, out int currentCD, out int currentTrack);

                // CreateNewTrack sets Duration via DateTimeParser. The mm:ss parse below
                // overwrites it when it succeeds, for example "04:35" gives 275; otherwise the
                // first value stays.
                PluginTrackInformation trk = CreateNewTrack(genre, releaseYear, releaseType, series, totalCds,
                    track.title.Trim(), extIds,
                    duration, currentCD, currentTrack, art);
                trk.MultipleArtists = MapMultipleArtists(multipleArtists);

                if (TimeSpan.TryParseExact(track.duration,
                        "mm:ss",
                        CultureInfo.InvariantCulture,
                        TimeSpanStyles.None,
                        out TimeSpan timeSpan))
                {
                    trk.Duration = (int)timeSpan.TotalSeconds;
                }

                if (hasSubTracks)
                {
                    // CurrentTrack is replaced with the first value ParseTrackAndCd yields for the
                    // first sub-track's position.
                    DiscogsHelper.ParseTrackAndCd(track.sub_tracks!.First().position, out int subPos, out _);
                    trk.CurrentTrack = subPos;
                }

                // trk.Artist here is still the plain joined artist string from CreateNewTrack,
                // since the multiple-artist string is applied after this. Only allowed non-artist
                // roles are added, so presenter, featuring and vocals never appear as involved
                // persons.
                List<ExtraArtist> persons = GetInvolvedPersons(item, trk);
                if (persons.Count > 0)
                {
                    foreach (var artist in persons)
                    {
                        trk.InvolvedPersons.Add(new PluginInvolvedPerson(DiscogsHelper.FixArtist(artist.Role),
                            DiscogsHelper.FixArtist(artist.Name)));
                    }
                }

                // A null content string keeps the joined artist. After trimming, one trailing
                // comma is removed, so "A, B," becomes "A, B".
                trk.Artist = multipleArtists.ContentString(false) ?? trk.Artist;
                trk.Artist = trk.Artist.Trim();
                if (trk.Artist.EndsWith(','))
                {
                    trk.Artist = trk.Artist.Remove(trk.Artist.Length - 1, 1);
                }

                trk.Artist = trk.Artist.Trim();

                // When the position gave no disc, the disc inferred earlier is used, which can be
                // 0 or -1.
                if (trk.CurrentCd <= 0)
                {
                    trk.CurrentCd = track.current_cd;
                }

                // Filtering comes after merging, so a merge always targets the last track kept for
                // the selected disc.
                if (specificCd == -1)
                {
                    retValue.Add(trk);
                }
                else if (trk.CurrentCd == specificCd)
                {
                    retValue.Add(trk);
                }
            }

            strLast = pos;
        }

        return retValue;
    }

    /// <summary>
    /// OrderNumber counts 0, 1, 2 in item order, and each item's Command becomes ArtistFunction.
    /// </summary>
    private static List<PluginMultipleArtist> MapMultipleArtists(MultipleArtists source)
    {
        List<PluginMultipleArtist> result = new List<PluginMultipleArtist>();
        var orderNumber = 0;
        foreach (var sourceItem in source.Items)
        {
            result.Add(new PluginMultipleArtist()
            {
                Artist = sourceItem.Artist,
                ArtistFunction = sourceItem.Command,
                ArtistSortOrder = sourceItem.ArtistSortOrder,
                DiscogsArtistId = sourceItem.DiscogsArtistId,
                OrderNumber = orderNumber++
            });
        }

        return result;
    }

    /// <summary>
    /// Matches by prefix, ignoring case, so "DVD1" and "Video 2" are rejected. The list is rebuilt
    /// on every call.
    /// </summary>
    private static bool IsBlacklistedPosition(string position)
    {
        List<string> blacklistedPositions = new List<string>();
        //we only want tracks, we blacklist all interwoven use of video
        blacklistedPositions.Add("video");
        blacklistedPositions.Add("multimedia");
        blacklistedPositions.Add("dvd");

        foreach (var blacklistedPosition in blacklistedPositions)
        {
            if (position.StartsWith(blacklistedPosition, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each artist is added with the previous artist's join text as its command; the first gets an
    /// empty string. For [A join "&amp;", B] the items are ("", A) and ("&amp;", B).
    /// </summary>
    private static MultipleArtists GetMultipleArtists(Artist[] artists)
    {
        MultipleArtists retValue = new MultipleArtists();
        if (artists is null || artists.Length == 0)
        {
            return retValue;
        }

        var cnt = 0;
        foreach (var artist in artists)
        {
            var joinString = cnt > 0 ? artists[cnt - 1].join : string.Empty;
            retValue.AddItem(joinString, artist.name, artist.name, artist.id.ToString());
            cnt++;
        }

        return retValue;
    }

    /// <summary>
    /// Multiple artist strings are joined with spaces. TotalCds is provisional: PostFillAlbumFields
    /// overwrites it whenever it finds a positive disc count.
    /// </summary>
    private static PluginTrackInformation CreateNewTrack(string genre, int releaseYear, PluginReleaseTypes releaseType, string series, 
        int totalCds, string title, Dictionary<PluginExternalIds, string> extIds,
        string duration, int currentCd, int currentTrack, List<string> artists)
    {
        return new PluginTrackInformation()
        {
            Title = title,
            ExternalIds = extIds,
            Duration = DateTimeParser.DurationToSeconds(duration),
            Genre = genre,
            ReleaseYear = releaseYear,
            CurrentCd = currentCd,
            CurrentTrack = currentTrack,
            TotalCds = totalCds,
            Artist = artists.Count > 0 ? string.Join(" ", artists.ToArray()) : string.Empty,
            ReleaseType = releaseType,
            PartOfSeries = series
        };
    }

    /// <summary>
    /// Each entry is the cleaned name followed by a separator: the role, else the join text, else
    /// "," when there are several artists. [A join "&amp;", B join ""] gives ["A &amp;", "B ,"].
    /// </summary>
    private static List<string> GetTrackArtists(Tracklist item)
    {
        List<string> retValue = new();
        if (item.artists is not null && item.artists.Length > 0)
        {
            foreach (var artist in item.artists)
            {
                var art = artist.name;
                var sepa = artist.role.Trim();
                if (sepa == string.Empty)
                {
                    sepa = artist.join.Trim(); // join is set by discogs dependent on tables we get it in artists and here..
                }

                if (sepa == string.Empty && item.artists.Length > 1)
                {
                    sepa = ",";
                }

                var combinated = DiscogsHelper.FixArtist(art) + " " + sepa;
                combinated = combinated.Trim();
                retValue.Add(combinated);
            }
        }

        return retValue;
    }

    /// <summary>
    /// Returns whether the role is allowed, whether it is an artist role, and the role text to
    /// show. A presenter becomes "pres." and featuring becomes "feat." unless resolvedArtist
    /// already begins with such a word, in which case the text is empty. Vocals always give
    /// "feat.". Other allowed roles keep their text and are not artist roles. Rejected roles give
    /// (false, false, "").
    /// </summary>
    private static (bool, bool, string) GetRoleAndIsArtistRole(string role, string resolvedArtist)
    {
        if (DiscogsHelper.AllowedRole(role))
        {
            var isArtistRole = false;
            var actualRole = string.Empty;
            if (role.Equals("presenter", StringComparison.InvariantCultureIgnoreCase))
            {
                isArtistRole = true;
                if (!resolvedArtist.StartsWith("presents", StringComparison.InvariantCultureIgnoreCase) &&
                    !resolvedArtist.StartsWith("pres", StringComparison.InvariantCultureIgnoreCase) &&
                    !resolvedArtist.StartsWith("pres.", StringComparison.InvariantCultureIgnoreCase) &&
                    !resolvedArtist.StartsWith("present", StringComparison.InvariantCultureIgnoreCase) &&
                    !resolvedArtist.StartsWith("present.", StringComparison.InvariantCultureIgnoreCase))
                {
                    actualRole = "pres.";
                }
            }
            else if (role.Equals("featuring", StringComparison.InvariantCultureIgnoreCase))
            {
                isArtistRole = true;
                if (!resolvedArtist.StartsWith("featuring", StringComparison.InvariantCultureIgnoreCase) &&
                    !resolvedArtist.StartsWith("feat", StringComparison.InvariantCultureIgnoreCase) &&
                    !resolvedArtist.StartsWith("feat.", StringComparison.InvariantCultureIgnoreCase) &&
                    !resolvedArtist.StartsWith("feature", StringComparison.InvariantCultureIgnoreCase))
                {
                    actualRole = "feat.";
                }
            }
            else if (role.Equals("vocals", StringComparison.InvariantCultureIgnoreCase))
            {
                isArtistRole = true;
                actualRole = "feat.";
            }
            else
            {
                actualRole = role;
            }

            return (true, isArtistRole, actualRole);
        }

        return (false, false, string.Empty);
    }

    /// <summary>
    /// Keeps release-level extraartists whose role is an artist role with non-empty text and whose
    /// name differs, ignoring case, from the resolved artist string.
    /// </summary>
    private static List<ExtraArtist> GetExtraArtists(TrackResponse item, string resolvedArtist)
    {
        List<ExtraArtist> retValue = new();
        if (item.extraartists is null)
        {
            return retValue;
        }

        foreach (var artist in item.extraartists)
        {
            var name = artist.name;
            var role = artist.role.Trim();
            var id = artist.id;
            (var allowedRole, var isArtistRole, var actualRole) = GetRoleAndIsArtistRole(role, resolvedArtist);
            if (allowedRole && isArtistRole && !string.IsNullOrEmpty(actualRole) && !resolvedArtist.Equals(
                    name, StringComparison.CurrentCultureIgnoreCase))
            {
                retValue.Add(new ExtraArtist(actualRole, name, id.ToString()));
            }
        }

        return retValue;
    }

    /// <summary>
    /// The counterpart of GetExtraArtists: keeps allowed roles that are not artist roles and have
    /// non-empty text, using the track's current artist for the prefix checks.
    /// </summary>
    private static List<ExtraArtist> GetInvolvedPersons(TrackResponse item, PluginTrackInformation trk)
    {
        List<ExtraArtist> retValue = new();
        if (item.extraartists is null)
        {
            return retValue;
        }

        foreach (Extraartist artist in item.extraartists)
        {
            var name = artist.name;
            var role = artist.role.Trim();
            var id = artist.id;
            (var allowedRole, var isArtistRole, var actualRole) = GetRoleAndIsArtistRole(role, trk.Artist);
            if (allowedRole && !isArtistRole && !string.IsNullOrEmpty(actualRole))
            {
                retValue.Add(new ExtraArtist(actualRole, name, id.ToString()));
            }
        }

        return retValue;
    }

    /// <summary>
    /// Counts the tracks on the given disc, falling back to the whole list when none match. With
    /// three tracks on disc 1 and two on disc 2, disc 2 yields 2.
    /// </summary>
    private static int GetTotalTracksForCd(int cd, PluginAlbumInformation albumInformation)
    {
        var count =
            albumInformation.TrackList.Count(x => x.CurrentCd == cd);
        return count > 0 ? count : albumInformation.TrackList.Count;
    }

    /// <summary>
    /// Runs once the track list is final. The publisher falls back to the first track's Label. Each
    /// track inherits any empty label, catalog number, album title and album artist from the album.
    /// The disc total is the maximum of the first track's TotalCds and every CurrentCd.
    /// </summary>
    private static void PostFillAlbumFields(PluginAlbumInformation albumInformation)
    {
        //needed for some special cases von videos with more seconds alone, etc...
        var cdinfo = albumInformation.TrackList.Count > 0 ? albumInformation.TrackList.First().TotalCds : 0;
        // Filled before the track loop, so a publisher taken from the first track is also copied
        // to the other tracks without a label.
        if (string.IsNullOrEmpty(albumInformation.Publisher))
        {
            albumInformation.Publisher = albumInformation.TrackList.Count > 0
                ? albumInformation.TrackList.First().Label
                : string.Empty;
        }

        foreach (var trk in albumInformation.TrackList)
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

            if (trk.CurrentCd > cdinfo)
            {
                cdinfo = trk.CurrentCd;
            }

            // Counted over the final list, so with a specificCd filter every track gets the size
            // of that disc alone.
            if (trk.TotalTracks <= 0)
            {
                trk.TotalTracks = GetTotalTracksForCd(trk.CurrentCd, albumInformation);
            }
        }

        // With no positive disc total, the per-track totals and the album's CD fields are left
        // untouched.
        if (cdinfo <= 0)
        {
            return;
        }

        foreach (var trk in albumInformation.TrackList)
        {
            trk.TotalCds = cdinfo;
        }

        albumInformation.TotalCDs = cdinfo;
        if (albumInformation.TrackList.Count > 0)
        {
            // The album's current disc is the first track's disc, which is 0 for a single-disc
            // release after the reset in GetTrackList.
            albumInformation.CurrentCD = albumInformation.TrackList[0].CurrentCd;
        }
        else
        {
            albumInformation.CurrentCD = cdinfo > 1 ? 1 : 0;
        }
    }
}
