/*
 * Calls the Discogs, MusicBrainz, LrcLib and ListenBrainz classes of Helium.Downloading, whose
 * requests go to StandInServices.BaseUrl, and checks the searches, albums, artists, labels, lyrics
 * and listens they build from its data. Downloaded covers and pictures are compared byte for byte
 * with StandInServices.Image. Two tests change a process-wide static setting,
 * DiscogsWebRequest.BaseUrl or Query.DefaultPort, to reach a port that does not answer, and
 * restore it in finally so later tests are unaffected.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using DiscogsPlugin;
using Helium.Downloading.Discogs;
using Helium.Downloading.ListenBrainz;
using Helium.Downloading.LrcLib;
using Helium.Downloading.MusicBrainz;
using MetaBrainz.MusicBrainz;

namespace Helium.Downloading.Tests;

/// <summary>
/// The download jobs through Helium.Downloading's own classes, against the stand-in services on
/// loopback with the data in TestData.
/// </summary>
public class DownloadJobsTests
{
    /// <summary>
    /// Release and artist ids as the MusicBrainz data holds them, shared by several tests.
    /// </summary>
    private const string NightHarbour = "3f2b7c1e-5a4d-4c8b-9e61-0a1b2c3d4e5f";
    private const string Lanterns = "a8d0f1e2-1111-4c2a-9b3d-5e6f7a8b9c0d";
    private const string QuietEnginesNightHarbour = "5b4d9e3a-7c6f-4e0d-9a83-2c3d4e5f6071";

    public DownloadJobsTests()
    {
        // The discarded read only forces StandInServices' static setup to run before any request
        // is made.
        _ = StandInServices.BaseUrl;
    }

    [Fact]
    public async Task DiscogsFindsAnAlbumByArtistAndTitleAndDownloadsItsTracksAndCover()
    {
        // Artist and title in separate arguments; the search finds two releases, of which only one
        // has the CD format.
        List<PluginTrackSearchResult> found = await new DiscogsAlbumService(null).Search("The Lanterns", "Night Harbour", 0);

        Assert.Equal(2, found.Count);
        PluginTrackSearchResult cd = found.Single(x => x.Format == "CD/Album");
        // The Id is the full release URL, and it is passed straight back to the track service
        // below.
        Assert.Equal(StandInServices.BaseUrl + "/releases/1001", cd.Id);
        Assert.Equal(("HR-001", "1999", "Harbour Records"), (cd.CatalogNumber, cd.Year, cd.Label));

        // With false, all discs are returned and the artist and label information are loaded as
        // well.
        PluginAlbumInformation album = await new DiscogsTrackService().GetAlbumWithTrackInformation(
            cd.Id, CancellationToken.None, new DiscogsPluginHelpers(), new ExtendedLogging(), false);

        Assert.Equal(("Night Harbour", "The Lanterns", 1999, "Harbour Records"), (album.Title, album.Artist, album.ReleaseYear, album.Publisher));
        Assert.Equal("5012345678900", album.Barcode);
        Assert.Equal("Indie Rock;Dream Pop", album.Genre);
        Assert.Equal(PluginReleaseTypes.Album, album.ReleaseType);
        Assert.Equal("1001", album.ExternalIds[PluginExternalIds.DiscogsReleaseId]);
        // Both discs' four tracks are in the list, yet CurrentCD stays 1.
        Assert.Equal((2, 1), (album.TotalCDs, album.CurrentCD));
        // Each line is disc/track, title, artist and duration in seconds; a featured credit is
        // folded into the track's artist text.
        Assert.Equal(
            new[] { "1/1 Harbour Lights|The Lanterns|225", "1/2 Low Tide|The Lanterns feat. Mara Quill|250", "2/1 Lighthouse|The Lanterns|302", "2/2 Morning Ferry|The Lanterns|178" },
            album.TrackList.Select(t => $"{t.CurrentCd}/{t.CurrentTrack} {t.Title}|{t.Artist}|{t.Duration}"));
        Assert.All(album.TrackList, t => Assert.Equal(("Night Harbour", "Harbour Records", 2, 2), (t.Album, t.Label, t.TotalTracks, t.TotalCds)));
        // The involved persons are read from the first track only, as role and name pairs.
        Assert.Equal("Producer: Pat Reed", string.Join(";", album.TrackList[0].InvolvedPersons.Select(p => $"{p.Role}: {p.Name}")));
        Assert.Equal(StandInServices.Image("night-harbour-front.png"), File.ReadAllBytes(album.PictureFile));
        Assert.Equal("The Lanterns", album.ArtistInformation.Name);
        Assert.Equal("Harbour Records", album.LabelInformation.Name);
    }

    [Fact]
    public async Task DiscogsKeepsOnlyTheRequestedCd()
    {
        // With true and 2, only disc 2's tracks are kept and CurrentCD becomes 2;
        // ArtistInformation stays null, unlike the call with false above.
        PluginAlbumInformation album = await new DiscogsTrackService().GetAlbumWithTrackInformation(
            StandInServices.BaseUrl + "/releases/1001", CancellationToken.None, new DiscogsPluginHelpers(), new ExtendedLogging(), true, 2);

        Assert.Equal(new[] { "Lighthouse", "Morning Ferry" }, album.TrackList.Select(t => t.Title));
        Assert.Equal((2, 2), (album.TotalCDs, album.CurrentCD));
        Assert.Null(album.ArtistInformation);
    }

    [Theory]
    [InlineData("bc:5012345678900")]
    [InlineData("cat:HR 001")]
    public async Task DiscogsFindsAReleaseByBarcodeOrCatalogNumber(string prefixedArtist)
    {
        // The prefix in the artist field selects a barcode or catalog search with an empty title;
        // "HR 001" with a space still finds the release numbered HR-001.
        List<PluginTrackSearchResult> found = await new DiscogsAlbumService(null).Search(prefixedArtist, string.Empty, 0);

        Assert.Equal(StandInServices.BaseUrl + "/releases/1001", Assert.Single(found).Id);
    }

    [Fact]
    public async Task DiscogsPluginSearchGivesNothingWhenTheServiceCannotBeReached()
    {
        string baseUrl = DiscogsWebRequest.BaseUrl;
        // BaseUrl is static, so this affects every Discogs request in the process until the
        // finally block puts it back.
        DiscogsWebRequest.BaseUrl = "http://127.0.0.1:1";
        try
        {
            // The plugin's AlbumService turns an unreachable service into an empty list;
            // MusicBrainz instead throws, as a later test shows.
            Assert.Empty(await new AlbumService().Search("The Lanterns", "Night Harbour", 0));
        }
        finally
        {
            DiscogsWebRequest.BaseUrl = baseUrl;
        }
    }

    [Fact]
    public async Task DiscogsIdSearchGivesTheReleaseAsAnExactHit()
    {
        DiscogsAlbumService service = new(null);

        // The "id:" prefix loads the release directly, and the single hit is marked Exact.
        PluginTrackSearchResult hit = Assert.Single(await service.Search("id:1001", string.Empty, 0));

        Assert.Equal((StandInServices.BaseUrl + "/releases/1001", "Night Harbour", "CD/Album", "Harbour Records", "1999", true),
            (hit.Id, hit.Title, hit.Format, hit.Label, hit.Year, hit.Exact));
        // ExactMatches counts 2, although the search returned one hit.
        Assert.Equal(2, service.ExactMatches.Count);
    }

    /// <summary>Discs found only by the track numbers restarting at 1 are all numbered, the first one too.</summary>
    [Fact]
    public async Task DiscogsNumbersEveryDiscFoundByTracksRestartingAtOne()
    {
        // Release 1004 marks no discs; only the track numbers restarting at 1 split it, and the
        // first disc is numbered 1 as well.
        PluginAlbumInformation album = await new DiscogsTrackService().GetAlbumWithTrackInformation(
            StandInServices.BaseUrl + "/releases/1004", CancellationToken.None, new DiscogsPluginHelpers(), new ExtendedLogging(), false);

        Assert.Equal(new[] { "1/1 Front Room", "1/2 Hallway", "2/1 Back Room", "2/2 Stairs" }, album.TrackList.Select(t => $"{t.CurrentCd}/{t.CurrentTrack} {t.Title}"));
        Assert.Equal(2, album.TotalCDs);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task DiscogsAllPagesSearchDropsFilteredFormats(bool simpleSearch)
    {
        TrackDownloadPayload payload = new(TrackDownloadMode.ArtistAlbum, "The Lanterns", "Night Harbour");

        // With the blank entry and "vinyl" as filters, only the CD release of the two found by
        // Search remains, whichever simpleSearch value is used.
        List<PluginTrackSearchResult> found = await new DiscogsAlbumService(null).SearchByTrackInformationAllPages(payload, new[] { " ", "vinyl" }, simpleSearch);

        Assert.Equal(StandInServices.BaseUrl + "/releases/1001", Assert.Single(found).Id);
    }

    [Fact]
    public async Task MusicBrainzFindsAnAlbumByArtistAndTitleAndDownloadsItsTracksAndCover()
    {
        List<PluginTrackSearchResult> found = await MusicBrainzAlbumService.GetTrackInformationSearch(
            new TrackDownloadPayload(TrackDownloadMode.ArtistAlbum, "The Lanterns", "Night Harbour"));

        // Results come in score order, 100 then 90.
        Assert.Equal(new[] { "The Lanterns - Night Harbour|100", "The Lanterns - Night Harbour Live|90" }, found.Select(x => $"{x.Title}|{x.Score}"));
        PluginTrackSearchResult best = found[0];
        Assert.Equal((NightHarbour, "HR-001", "Harbour Records", "CD", "1999", "GB"), (best.Id, best.CatalogNumber, best.Label, best.Format, best.Year, best.Country));
        // The thumbnail URL is built from the service base, the release id and "front-250".
        Assert.Equal($"{StandInServices.BaseUrl}/release/{NightHarbour}/front-250", best.ThumbnailUrl);

        // Selected CD 0 reads disc 1, as CurrentCD 1 and the two disc-1 tracks below show.
        PluginAlbumInformation album = await MusicBrainzTrackService.GetAlbumWithTrackInformation(best.Id, 0, new DiscogsPluginHelpers(), CancellationToken.None);

        Assert.Equal(("Night Harbour", "The Lanterns", 1999, "HR-001"), (album.Title, album.AlbumArtist, album.ReleaseYear, album.CatalogNumber));
        Assert.Equal(NightHarbour, album.ExternalIds[PluginExternalIds.MusicBrainzAlbumId]);
        Assert.Equal((2, 1), (album.TotalCDs, album.CurrentCD));
        // The second track has no genre, so the line ends with an empty field.
        Assert.Equal(
            new[] { "1 Harbour Lights|The Lanterns|GBLNT9900001|dream pop", "2 Low Tide|The Lanterns|GBLNT9900002|" },
            album.TrackList.Select(t => $"{t.CurrentTrack} {t.Title}|{t.Artist}|{t.Isrc}|{t.Genre}"));
        // ArtistFunction holds the join phrase before the artist, so the first artist's is empty.
        Assert.Equal(new[] { "The Lanterns:", "Mara Quill: feat. " }, album.TrackList[1].MultipleArtists.Select(a => $"{a.Artist}:{a.ArtistFunction}"));
        Assert.Equal(StandInServices.Image("caa-night-harbour-front.png"), File.ReadAllBytes(album.PictureFile));
        // Artist and label come from MusicBrainz, the longer texts and the lists from the Discogs records they link to.
        Assert.Equal(("United Kingdom", 1990, true), (album.ArtistInformation.Country, album.ArtistInformation.Formed, album.ArtistInformation.IsGroup));
        Assert.StartsWith("Four-piece band from Leeds.", album.ArtistInformation.Biography);
        Assert.Equal(new[] { "Ann Wick", "Tom Flint" }, album.ArtistInformation.GroupMembers);
        Assert.Equal((1994, 2012, "https://harbour-records.example"), (album.LabelInformation.Formed, album.LabelInformation.Disbanded, album.LabelInformation.WebPage));
        Assert.Equal(new[] { "Harbour Jazz", "Low Tide Tapes" }, album.LabelInformation.Sublabels);
    }

    /// <summary>MusicBrainz puts each join phrase after the name it follows, so an artist's function is the phrase before it.</summary>
    [Fact]
    public async Task MusicBrainzGivesEachCreditedArtistThePhraseBeforeIt()
    {
        // Three credits give "", "& " and "feat. ": each artist takes the phrase written after the
        // previous name.
        PluginAlbumInformation album = await MusicBrainzTrackService.GetAlbumWithTrackInformation("6c5e0f4b-8d7a-4f1e-8b94-3d4e5f607182", 0, new DiscogsPluginHelpers(), CancellationToken.None);

        Assert.Equal(new[] { "Quiet Engines:", "The Lanterns: & ", "Mara Quill: feat. " }, album.TrackList[0].MultipleArtists.Select(a => $"{a.Artist}:{a.ArtistFunction}"));
    }

    /// <summary>A search the service does not answer fails, and is not shown as a search that found nothing.</summary>
    [Fact]
    public async Task MusicBrainzSearchFailsWhenTheServiceCannotBeReached()
    {
        int port = Query.DefaultPort;
        // DefaultPort is a static of MetaBrainz.MusicBrainz's Query, so it is restored in finally
        // for the other MusicBrainz tests.
        Query.DefaultPort = 1;
        try
        {
            // The HttpRequestException reaches the caller rather than becoming an empty result.
            await Assert.ThrowsAsync<HttpRequestException>(() => MusicBrainzAlbumService.GetTrackInformationSearch(
                new TrackDownloadPayload(TrackDownloadMode.ArtistAlbum, "The Lanterns", "Night Harbour")));
        }
        finally
        {
            Query.DefaultPort = port;
        }
    }

    [Theory]
    [InlineData(2, "Lighthouse", 2)]
    [InlineData(3, "Harbour Lights", 1)]
    public async Task MusicBrainzReadsTheSelectedCdOrTheFirst(int selectedCd, string firstTitle, int currentCd)
    {
        // Disc 3 does not exist in a two-disc release, so the first disc is read and CurrentCD is
        // 1; disc 2 is read as asked.
        PluginAlbumInformation album = await MusicBrainzTrackService.GetAlbumWithTrackInformation(NightHarbour, selectedCd, new DiscogsPluginHelpers(), CancellationToken.None);

        Assert.Equal(firstTitle, album.TrackList[0].Title);
        Assert.Equal((currentCd, 2), (album.CurrentCD, album.TotalCDs));
    }

    [Fact]
    public async Task MusicBrainzReadsAReleaseWithoutLabels()
    {
        PluginAlbumInformation album = await MusicBrainzTrackService.GetAlbumWithTrackInformation(QuietEnginesNightHarbour, 0, new DiscogsPluginHelpers(), CancellationToken.None);

        // With no label, Publisher and CatalogNumber are null.
        Assert.Equal(("Night Harbour", "Quiet Engines", null, null), (album.Title, album.AlbumArtist, album.Publisher, album.CatalogNumber));
        // The interpolation prints null as empty, so the track's Label may be null or empty here.
        Assert.Equal(new[] { "Night Harbour|Quiet Engines|" }, album.TrackList.Select(t => $"{t.Title}|{t.Artist}|{t.Label}"));
        Assert.Null(album.LabelInformation);
        // Missing labels do not stop the artist lookup: ArtistInformation is still filled.
        Assert.Equal("United States", album.ArtistInformation.Country);
    }

    /// <summary>A Discogs link to a page that is gone leaves the MusicBrainz data as it is.</summary>
    [Fact]
    public async Task MusicBrainzArtistWhoseDiscogsPageIsGoneKeepsTheMusicBrainzData()
    {
        // The artist's Discogs page no longer exists; name, biography, country and formed year
        // still come from MusicBrainz.
        PluginArtist artist = await MusicBrainzArtistService.GetArtist("c0f2a3b4-3333-4e4c-9d5f-7a8b9c0d1e2f");

        Assert.Equal(("Mara Quill", "singer from Hull", "United Kingdom", 1972), (artist.Name, artist.Biography, artist.Country, artist.Formed));
        // The Discogs link is kept as it was, even though its page could not be read.
        Assert.Equal("https://api.discogs.com/artists/599", artist.DiscogsUrl);
    }

    [Theory]
    [InlineData(TrackDownloadMode.Barcode)]
    [InlineData(TrackDownloadMode.CatalogNumber)]
    public async Task MusicBrainzFindsAReleaseByBarcodeOrCatalogNumber(TrackDownloadMode mode)
    {
        // The payload carries both a barcode and a catalog number; the mode decides which one is
        // searched, and either finds the same single release.
        TrackDownloadPayload payload = new(mode, string.Empty, string.Empty, "5012345678900", "HR 001");

        List<PluginTrackSearchResult> found = await MusicBrainzAlbumService.GetTrackInformationSearch(payload);

        Assert.Equal(NightHarbour, Assert.Single(found).Id);
    }

    [Fact]
    public async Task DiscogsDownloadsAnArtistsProfileAndPicture()
    {
        PluginArtist artist = await new DiscogsArtistService(null).GetArtist("The Lanterns", 0);

        Assert.Equal("The Lanterns", artist.Name);
        // The profile's line break comes out as "<br/>" in the biography.
        Assert.Equal("Four-piece band from Leeds.<br/>Formed in 1990 around the harbour clubs.", artist.Biography);
        Assert.Equal(new[] { "Lanterns" }, artist.Akas);
        Assert.Equal(new[] { "Ann Wick", "Tom Flint" }, artist.GroupMembers);
        Assert.Equal("https://lanterns.example", artist.ArtistUrl);
        Assert.Equal(StandInServices.Image("lanterns-primary.png"), File.ReadAllBytes(artist.ImageName));
    }

    [Fact]
    public async Task DiscogsFindsAnArtistByNameAndLoadsItByItsId()
    {
        DiscogsArtistService service = new(null);

        // A lower-case name still gives an exact match, and HasExactResults agrees with the Exact
        // flag.
        List<PluginTrackSearchResult> found = await service.GetArtists("the lanterns", 0, true);
        PluginTrackSearchResult match = Assert.Single(found);
        Assert.True(match.Exact);
        Assert.True(DiscogsArtistService.HasExactResults(found));

        // DownloadArtistById returns nothing; the artist is read from ExactArtistResponse
        // afterwards.
        await service.DownloadArtistById(match.Id);
        Assert.Equal("The Lanterns", service.ExactArtistResponse.Name);
    }

    [Fact]
    public async Task DiscogsDownloadsALabel()
    {
        PluginLabelInformation label = await new DiscogsLabelService().GetLabel("Harbour Records", 0);

        Assert.Equal("Harbour Records", label.Name);
        Assert.StartsWith("Independent label from Leeds", label.Profile);
        Assert.Equal(new[] { "Harbour Jazz", "Low Tide Tapes" }, label.Sublabels);
        // A label without a parent gets an empty ParentLabel, not null.
        Assert.Equal(("https://harbour-records.example", string.Empty), (label.WebPage, label.ParentLabel));
        Assert.Equal(StandInServices.Image("harbour-records.png"), File.ReadAllBytes(label.ImageName));
    }

    [Fact]
    public async Task LrcLibFindsSyncedLyrics()
    {
        // Artist, album, title and a duration of 225 s match exactly, so both synced and plain
        // texts come back.
        LrcLibResponse lyrics = await LrcLibService.FetchLyrics(new LrcLibRequest("The Lanterns", "Night Harbour", "Harbour Lights", 225), false);

        Assert.Equal("[00:12.00] Harbour lights are burning\n[00:17.50] All along the quay", lyrics.SyncedLyrics);
        Assert.Equal("Harbour lights are burning\nAll along the quay", lyrics.PlainLyrics);
    }

    /// <summary>No exact match (length off by more than 2 s): the search picks synced lyrics first, else the closest plain ones.</summary>
    [Theory]
    [InlineData("Harbour Lights", 239, true, null)]
    [InlineData("Harbour Lights", 239, false, "[00:12.00] Harbour lights are burning\n[00:17.50] All along the quay")]
    [InlineData("Low Tide", 300, false, "The tide is low tonight")]
    public async Task LrcLibFallsBackToTheSearchUnlessExactOnly(string title, int duration, bool exactOnly, string expected)
    {
        // 239 s is 14 s off the stored 225 s, beyond the 2 s tolerance. With exactOnly the answer
        // is null; otherwise the search supplies synced lyrics, or plain ones when only those
        // exist.
        LrcLibResponse lyrics = await LrcLibService.FetchLyrics(new LrcLibRequest("The Lanterns", "Night Harbour", title, duration), exactOnly);

        // The null-conditional reads cover a null response, and synced lyrics are preferred over
        // plain ones.
        Assert.Equal(expected, lyrics?.SyncedLyrics ?? lyrics?.PlainLyrics);
    }

    [Fact]
    public async Task AnAlbumNoServiceKnowsGivesNothing()
    {
        TrackDownloadPayload payload = new(TrackDownloadMode.ArtistAlbum, "Nobody Known", "No Such Album");

        Assert.Empty(await new DiscogsAlbumService(null).Search(payload.Artist, payload.Album, 0));
        Assert.Empty(await MusicBrainzAlbumService.GetTrackInformationSearch(payload));
        PluginAlbumInformation discogs = await new DiscogsTrackService().GetAlbumWithTrackInformation(
            StandInServices.BaseUrl + "/releases/9999", CancellationToken.None, new DiscogsPluginHelpers(), new ExtendedLogging(), false);
        PluginAlbumInformation musicBrainz = await MusicBrainzTrackService.GetAlbumWithTrackInformation(Guid.NewGuid().ToString(), 0, new DiscogsPluginHelpers(), CancellationToken.None);
        // An unknown release gives an album object with a null Title and an empty track list, not
        // null.
        Assert.All(new[] { discogs, musicBrainz }, a => Assert.Equal((null, 0), (a.Title, a.TrackList.Count)));
        // LrcLib, unlike the album services, answers an unknown song with null.
        Assert.Null(await LrcLibService.FetchLyrics(new LrcLibRequest("Nobody Known", "No Such Album", "Nothing", 100), false));
    }

    [Fact]
    public async Task ListenBrainzChecksTheTokenAndRecordsListens()
    {
        ListenBrainzClient client = new();
        ListenBrainzTrack track = new("The Lanterns", "Harbour Lights", "Night Harbour", 1, 225000);

        // A known token returns its user name; an unknown one returns null rather than throwing.
        Assert.Equal("lantern_fan", await client.ValidateTokenAsync("lantern-fan-token"));
        Assert.Null(await client.ValidateTokenAsync("unknown-token"));
        await client.SubmitPlayingNowAsync("lantern-fan-token", track);
        await client.SubmitListenAsync("lantern-fan-token", track, DateTimeOffset.FromUnixTimeSeconds(1700000000));
        // Submitting with an unknown token throws, and the status code carries the 401.
        HttpRequestException refused = await Assert.ThrowsAsync<HttpRequestException>(() => client.SubmitListenAsync("unknown-token", track, DateTimeOffset.UtcNow));
        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, refused.StatusCode);

        using HttpClient http = new();
        // Reads the user's listens back from the service: only the SubmitListenAsync call appears,
        // not the playing-now one.
        JsonNode listens = await http.GetFromJsonAsync<JsonNode>(StandInServices.BaseUrl + "/1/user/lantern_fan/listens");
        JsonNode listen = Assert.Single(listens["payload"]["listens"].AsArray());
        // 1700000000 is the Unix time in seconds passed to SubmitListenAsync, returned as
        // listened_at.
        Assert.Equal((1700000000L, "Harbour Lights", "Night Harbour"),
            ((long)listen["listened_at"], (string)listen["track_metadata"]["track_name"], (string)listen["track_metadata"]["release_name"]));
    }

    [Theory]
    [InlineData("the lanterns", Lanterns)]
    [InlineData("Lanterns", null)]
    public async Task MusicBrainzGivesTheIdOfAnArtistOnlyForTheWholeName(string name, string expected)
    {
        // Only the whole name, in any case, gives the id; the partial name "Lanterns" gives null.
        Assert.Equal(expected, await new MusicBrainzArtistSearch().FindArtistIdByNameAsync(name));
    }

    [Fact]
    public async Task ListenBrainzListsSimilarArtistsByScore()
    {
        List<string> names = await new ListenBrainzSimilarArtistsClient().GetSimilarArtistNamesAsync(Lanterns);

        // Names come back highest score first.
        Assert.Equal(new[] { "Quiet Engines", "Mara Quill" }, names);
    }
}
