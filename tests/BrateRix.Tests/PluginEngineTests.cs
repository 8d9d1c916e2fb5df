/*
 * Runs the plug-ins that the shared fixture's PluginEngine loaded. Each test picks a plug-in by
 * its PluginName from one of the engine's lists and calls one download method with
 * CancellationToken.None. Results come back in three ways: as a returned PluginAlbumInformation,
 * through an ITrackCallback that records every update in order, or through a delegate that appends
 * to a list. Track-information tests search first and then pass the hit's Id back for the full
 * release. PluginPathHelper's temp and settings folders are static and shared, so a test that
 * needs an empty settings folder sets a new one itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using BrateRix.Abstractions.Helpers;
using BrateRix.Abstractions.Interfaces;
using LoaderHelper = BrateRix.Helpers.LoaderHelper;

namespace BrateRix.Tests
{
    /// <summary>
    /// The download plug-ins as the host uses them: loaded from the plug-ins folder by PluginEngine
    /// and asked through the engine's plug-in descriptors, against the stand-in services.
    /// </summary>
    public class PluginEngineTests : IClassFixture<PluginHostFixture>
    {
        /// <summary>
        /// This must be a const because InlineData arguments have to be compile-time constants; the
        /// MusicBrainz row passes it as the id it expects in ExternalIds.
        /// </summary>
        private const string MusicBrainzReleaseId = "3c6f6a0e-1b7a-4c1e-9d0e-5f2b8a1c7d01";

        /// <summary>
        /// xUnit creates one fixture for the whole class and passes it to every test instance, so
        /// the loaded engine and its plug-ins are shared between tests.
        /// </summary>
        private readonly PluginHostFixture _host;

        public PluginEngineTests(PluginHostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// Plug-in discovery and classification. Every name list is sorted ordinally before
        /// comparing, so the order in which the engine found the files does not matter.
        /// </summary>
        [Fact]
        public void Engine_LoadsEachPluginFromTheFolderByInterfaceAndSetsThePluginFolders()
        {
            List<IHeliumPlugin> plugins = _host.Engine.AvailablePlugins;

            // LastFmPlugin.dll holds no plug-in class and is skipped.
            Assert.Equal(new[] { "ApiSeeds plugin", "Discogs plug-in", "LyricsWikia Plugin", "MusicBrainz plugin", "Spotify" }, plugins.Select(x => x.PluginName).OrderBy(x => x, StringComparer.Ordinal));
            // Discogs is the only plug-in checked for all four artist and album capabilities at
            // once.
            IHeliumPlugin discogs = plugins.Single(x => x.PluginName == "Discogs plug-in");
            Assert.True(discogs.SupportsTrackinfo && discogs.SupportsAlbumPicture && discogs.SupportsArtistInformation && discogs.SupportsArtistPicture);
            // Only plug-ins that report track-information support appear in AllTrackInfoPlugins,
            // so the two lyrics plug-ins and Spotify are absent here.
            Assert.Equal(new[] { "Discogs plug-in", "MusicBrainz plugin" }, _host.Engine.AllTrackInfoPlugins.Select(x => x.PluginName).OrderBy(x => x, StringComparer.Ordinal));
            Assert.Equal(new[] { "ApiSeeds plugin", "LyricsWikia Plugin" }, _host.Engine.AllLyricsPlugins.Select(x => x.PluginName).OrderBy(x => x, StringComparer.Ordinal));
            Assert.True(plugins.Single(x => x.PluginName == "ApiSeeds plugin").SupportsConfig);
            // The fixture read these values right after it built the engine and before it pointed
            // PluginPathHelper at its own folders, so they show what the engine set.
            Assert.Equal(BrateRix.Helpers.PluginConstants.TempPath, _host.EngineTempPath);
            Assert.Equal(BrateRix.Helpers.PluginConstants.SettingsPath, _host.EngineSettingsPath);
        }

        /// <summary>
        /// Each row gives the plug-in, the album to search for, the external-id key and its
        /// expected value, and the two track titles in the expected order.
        /// </summary>
        [Theory]
        [InlineData("Discogs plug-in", "Quiet Lanterns", PluginExternalIds.DiscogsReleaseId, "2001", "First Light", "Low Tide")]
        [InlineData("MusicBrainz plugin", "Night Harbour", PluginExternalIds.MusicBrainzAlbumId, MusicBrainzReleaseId, "Pier Lights", "Salt Wind")]
        public async Task TrackInformation_SearchThenResult_GivesTheReleaseWithItsTracks(string pluginName, string album, PluginExternalIds idKey, string idValue, string firstTrack, string secondTrack)
        {
            IHeliumPlugin plugin = _host.Engine.AllTrackInfoPlugins.Single(x => x.PluginName == pluginName);
            TrackCallback callback = new TrackCallback();

            // The callback gets one entry for each hit and then a final entry whose IsCompleted is
            // set.
            await plugin.DownloadTrackinfo("Mira Vale", album, CancellationToken.None, callback);

            // The completion entry must be the last one sent, after every hit.
            Assert.True(callback.Results.Last().IsCompleted);
            // Exactly one entry is not the completion marker, so the search found exactly one
            // release.
            PluginTrackSearchResult hit = Assert.Single(callback.Results.Where(x => !x.IsCompleted));
            Assert.Equal("Mira Vale - " + album, hit.Title);
            // The hit's Id is the key for the full release. The empty string goes in the second
            // parameter.
            PluginAlbumInformation info = await plugin.DownloadTrackResult(hit.Id, string.Empty, CancellationToken.None);
            Assert.Equal(album, info.Title);
            // ExternalIds is keyed by PluginExternalIds. The Discogs row expects the release
            // number "2001", and the MusicBrainz row expects the release GUID constant.
            Assert.Equal(idValue, info.ExternalIds[idKey]);
            // Comparing a tuple checks the label in the search hit and the publisher in the full
            // release with a single assertion.
            Assert.Equal(("Harbour Records", "Harbour Records"), (hit.Label, info.Publisher));
            Assert.Equal(new[] { firstTrack, secondTrack }, info.TrackList.Select(x => x.Title));
            Assert.All(info.TrackList, x => Assert.Equal("Mira Vale", x.Artist));
            // Track numbers follow the track list order, starting at 1.
            Assert.Equal(new[] { 1, 2 }, info.TrackList.Select(x => x.CurrentTrack));
        }

        /// <summary>
        /// A search that finds nothing still ends with the completion entry, so a caller waiting
        /// for IsCompleted is never left hanging.
        /// </summary>
        [Theory]
        [InlineData("Discogs plug-in")]
        [InlineData("MusicBrainz plugin")]
        public async Task TrackInformation_SearchWithoutHits_SendsOnlyTheCompletedEntry(string pluginName)
        {
            IHeliumPlugin plugin = _host.Engine.AllTrackInfoPlugins.Single(x => x.PluginName == pluginName);
            TrackCallback callback = new TrackCallback();

            await plugin.DownloadTrackinfo("Nobody", "Nothing Here", CancellationToken.None, callback);

            // Assert.Single both checks that only one entry arrived and returns it, so its
            // IsCompleted can be checked.
            Assert.True(Assert.Single(callback.Results).IsCompleted);
        }

        /// <summary>
        /// A release with no label data gives null for the hit's Label and CatalogNumber and for
        /// the album's Publisher, not an empty string.
        /// </summary>
        [Fact]
        public async Task MusicBrainzTrackInformation_OfAReleaseWithoutLabels_GivesTheReleaseWithoutALabel()
        {
            IHeliumPlugin plugin = _host.Engine.AllTrackInfoPlugins.Single(x => x.PluginName == "MusicBrainz plugin");
            TrackCallback callback = new TrackCallback();

            await plugin.DownloadTrackinfo("Mira Vale", "Drift Sketches", CancellationToken.None, callback);

            PluginTrackSearchResult hit = Assert.Single(callback.Results, x => !x.IsCompleted);
            // Format is still filled from the release medium when there is no label.
            Assert.Equal(("Mira Vale - Drift Sketches", null, null, "Cassette"), (hit.Title, hit.Label, hit.CatalogNumber, hit.Format));
            PluginAlbumInformation info = await plugin.DownloadTrackResult(hit.Id, string.Empty, CancellationToken.None);
            Assert.Equal(("Drift Sketches", null), (info.Title, info.Publisher));
            Assert.Equal(new[] { "Tape One", "Tape Two" }, info.TrackList.Select(x => x.Title));
        }

        /// <summary>
        /// Track artists joined without a join phrase get a comma, and the one after the last artist is
        /// removed with its space.
        /// </summary>
        [Fact]
        public async Task DiscogsTrackResult_JoinsTheTrackArtistsWithoutATrailingComma()
        {
            // The Discogs search step is skipped here: DownloadTrackResult takes the release's API
            // URL directly as its id.
            IHeliumPlugin plugin = _host.Engine.AllTrackInfoPlugins.Single(x => x.PluginName == "Discogs plug-in");

            PluginAlbumInformation info = await plugin.DownloadTrackResult("https://api.discogs.com/releases/2002", string.Empty, CancellationToken.None);

            // Exact equality would fail on any comma or space left after the last artist.
            Assert.Equal("Mira Vale feat. Tomas Reed", Assert.Single(info.TrackList).Artist);
        }

        [Fact]
        public async Task MusicBrainzTrackResult_ForAnUnknownRelease_IsAnEmptyAlbum()
        {
            IHeliumPlugin plugin = _host.Engine.AllTrackInfoPlugins.Single(x => x.PluginName == "MusicBrainz plugin");

            // A fresh GUID matches no release in the test data.
            PluginAlbumInformation info = await plugin.DownloadTrackResult(Guid.NewGuid().ToString(), string.Empty, CancellationToken.None);

            // An unknown release gives an album object with a null Title and an empty, non-null
            // TrackList rather than a null result or an exception.
            Assert.Null(info.Title);
            Assert.Empty(info.TrackList);
        }

        /// <summary>
        /// Disc-id lookup. The disc id selects a single medium of a release with more than one
        /// disc.
        /// </summary>
        [Fact]
        public async Task MusicBrainzDiscIdLookup_GivesTheMediumOfThatDisc()
        {
            // GetAlbumInformation belongs to ITrackInformationPlugin, which the engine's
            // IHeliumPlugin descriptors do not expose, so the plug-in is loaded from its file
            // instead.
            ITrackInformationPlugin plugin = LoadMusicBrainzPlugin();

            PluginAlbumInformation info = await plugin.GetAlbumInformation("LanternSessionsDisc2bbbbbbb-", PluginExternalIds.MusicBrainzDiscId, CancellationToken.None);

            // CurrentCD 2 of TotalCDs 2 means the disc id matched the second medium of a two-disc
            // release.
            Assert.Equal(("Lantern Sessions", 2, 2), (info.Title, info.CurrentCD, info.TotalCDs));
            Assert.Equal(new[] { "Evening Set", "Last Call" }, info.TrackList.Select(x => x.Title));
            // Every track carries the number of the disc it came from.
            Assert.All(info.TrackList, x => Assert.Equal(2, x.CurrentCd));
            // The join phrase is stored on the artist that follows it. The first artist has an
            // empty function and OrderNumber 0, and the second has " feat. " and 1.
            Assert.Equal(new[] { ("Mira Vale", "", 0), ("Tomas Reed", " feat. ", 1) }, info.TrackList[1].MultipleArtists.Select(x => (x.Artist, x.ArtistFunction, x.OrderNumber)));
            // The album id recorded is the release's MusicBrainz id, not the disc id.
            Assert.Equal("5d0c1f2e-7a3b-4e5f-8a9b-0c1d2e3f4a02", info.ExternalIds[PluginExternalIds.MusicBrainzAlbumId]);
        }

        /// <summary>
        /// A disc id known only as a CD stub, with no full release, still gives a title, an album
        /// artist and tracks.
        /// </summary>
        [Fact]
        public async Task MusicBrainzDiscIdLookup_OfADiscWithOnlyACdStub_GivesTheStubTracks()
        {
            ITrackInformationPlugin plugin = LoadMusicBrainzPlugin();

            PluginAlbumInformation info = await plugin.GetAlbumInformation("StubDemoTapecccccccccccccc-", PluginExternalIds.MusicBrainzDiscId, CancellationToken.None);

            Assert.Equal(("Demo Tape", "Mira Vale"), (info.Title, info.AlbumArtist));
            // Track numbers run 1 and 2 in list order, and each track keeps its own duration from
            // the stub.
            Assert.Equal(new[] { ("Sketch One", 1, 185), ("Sketch Two", 2, 61) }, info.TrackList.Select(x => (x.Title, x.CurrentTrack, x.Duration)));
        }

        /// <summary>
        /// One row uses an unknown disc id. The other uses a known disc id with a non-MusicBrainz
        /// id type. Both are expected to give the empty album.
        /// </summary>
        [Theory]
        [InlineData("NoSuchDiscIdddddddddddddddd-", PluginExternalIds.MusicBrainzDiscId)]
        [InlineData("LanternSessionsDisc2bbbbbbb-", PluginExternalIds.DiscogsReleaseId)]
        public async Task MusicBrainzAlbumInformation_ForAnUnknownDiscOrAnotherIdType_IsEmpty(string id, PluginExternalIds idType)
        {
            ITrackInformationPlugin plugin = LoadMusicBrainzPlugin();

            PluginAlbumInformation info = await plugin.GetAlbumInformation(id, idType, CancellationToken.None);

            Assert.Null(info.Title);
            Assert.Empty(info.TrackList);
        }

        [Theory]
        [InlineData("Discogs plug-in", "Quiet Lanterns", "lanterns-front.png")]
        [InlineData("MusicBrainz plugin", "Night Harbour", "harbour-front.png")]
        public async Task AlbumPicture_ThroughTheEngine_IsTheFrontCoverSavedInTheTempFolder(string pluginName, string album, string expectedImage)
        {
            // The engine asks only the plug-ins named in the list and returns the path of the
            // saved picture file.
            string file = await _host.Engine.DownloadAlbumPicture(new PluginAlbum { AlbumArtist = "Mira Vale", AlbumName = album, Id = 7 }, new List<string> { pluginName });

            // The file is under PluginPathHelper.TempPath, which the fixture pointed at its own
            // temp folder after creating the engine.
            Assert.StartsWith(PluginPathHelper.TempPath, file);
            // A byte-for-byte comparison with the test image shows the front cover was saved
            // unchanged.
            Assert.Equal(File.ReadAllBytes(Path.Combine(_host.DataPath, "images", expectedImage)), File.ReadAllBytes(file));
        }

        [Fact]
        public async Task ApiSeeds_ConfiguredThroughTheEngine_AnswersLyrics()
        {
            // A fresh settings folder makes sure no apiseed.json from another test exists. Because
            // PluginPathHelper is static, this also changes the folder for tests that run later.
            PluginPathHelper.SettingsPath = _host.NewSettingsFolder();
            IHeliumPlugin plugin = _host.Engine.AllLyricsPlugins.Single(x => x.PluginName == "ApiSeeds plugin");
            // ConfigurePlugin reads the key from console input. The original reader is saved here
            // and restored in the finally block, so a failing configuration does not leave later
            // code reading from the StringReader.
            TextReader console = Console.In;
            try
            {
                // The input is one line holding the key, ended by a newline so a line read
                // finishes.
                Console.SetIn(new StringReader("test-key" + Environment.NewLine));
                plugin.ConfigurePlugin();
            }
            finally
            {
                Console.SetIn(console);
            }

            List<PluginLyricsResult> results = await DownloadLyrics(plugin);

            // The key entered on the console is written as JSON into apiseed.json in the current
            // settings folder.
            Assert.Contains("\"ApiKey\": \"test-key\"", File.ReadAllText(Path.Combine(PluginPathHelper.SettingsPath, "apiseed.json")));
            PluginLyricsResult result = Assert.Single(results);
            // This plug-in joins the lines with "\n". The LyricsWikia test below expects
            // Environment.NewLine after every line instead.
            Assert.Equal("Lights along the pier\nSalt upon the wind", result.Lyrics);
            // FoundByPlugin carries the plug-in's own name.
            Assert.Equal("ApiSeeds plugin", result.FoundByPlugin);
        }

        /// <summary>
        /// Without a settings file the plug-in never invokes the callback, so the list stays empty.
        /// </summary>
        [Fact]
        public async Task ApiSeeds_WithoutItsSettingsFile_AnswersNothing()
        {
            PluginPathHelper.SettingsPath = _host.NewSettingsFolder();
            IHeliumPlugin plugin = _host.Engine.AllLyricsPlugins.Single(x => x.PluginName == "ApiSeeds plugin");

            List<PluginLyricsResult> results = await DownloadLyrics(plugin);

            Assert.Empty(results);
        }

        [Fact]
        public async Task LyricsWikia_AnswersTheLyricsOfTheSongPage()
        {
            IHeliumPlugin plugin = _host.Engine.AllLyricsPlugins.Single(x => x.PluginName == "LyricsWikia Plugin");

            PluginLyricsResult result = Assert.Single(await DownloadLyrics(plugin));

            // Each lyric line, including the last one, ends with Environment.NewLine.
            Assert.Equal("Lights along the pier" + Environment.NewLine + "Salt upon the wind" + Environment.NewLine, result.Lyrics);
            Assert.Equal("LyricsWikia Plugin", result.FoundByPlugin);
        }

        [Fact]
        public async Task SpotifyArtistPicture_IsTheWidestImageOfTheSearch()
        {
            IHeliumPlugin plugin = _host.Engine.AllArtistPicturePlugins.Single(x => x.PluginName == "Spotify");
            List<PluginImage> images = new List<PluginImage>();

            // The artist's Id 9 is copied into the image it produces, and results arrive through
            // images.Add.
            await plugin.DownloadArtistPicture(new PluginArtist { Name = "Mira Vale", Id = 9 }, CancellationToken.None, images.Add);

            PluginImage image = Assert.Single(images);
            // Of the images the search returns, only the widest is passed on, here 640 by 640.
            Assert.Equal((640, 640, 9, "Spotify"), (image.Width, image.Height, image.Id, image.FoundByPlugin));
            Assert.Equal(File.ReadAllBytes(Path.Combine(_host.DataPath, "images", "mira-large.png")), File.ReadAllBytes(image.Filename));
            // This plug-in saves to the engine's own temp folder (BrateRix.Helpers.PluginConstants.TempPath).
            File.Delete(image.Filename);
        }

        [Fact]
        public void JsonHelper_EmptyArrayOrNullFirstItem_GivesTheDefault()
        {
            // Both an empty array and an array whose first item is null fall back to the default
            // string.
            Assert.Equal("none", BrateRix.Helpers.JsonHelper.GetStringOrDefault(Newtonsoft.Json.Linq.JArray.Parse("[]"), "none"));
            Assert.Equal("none", BrateRix.Helpers.JsonHelper.GetStringOrDefault(Newtonsoft.Json.Linq.JArray.Parse("[null]"), "none"));
        }

        /// <summary>
        /// The CD lookup by id is not one of the engine's requests: the plug-in is created from its
        /// file by the engine's loader, as the engine does for every request.
        /// </summary>
        private ITrackInformationPlugin LoadMusicBrainzPlugin()
        {
            // The engine's descriptor gives the plug-in's assembly path through Filename.
            string file = _host.Engine.AllTrackInfoPlugins.Single(x => x.PluginName == "MusicBrainz plugin").Filename;
            // The loader creates a new instance from the file on each call.
            return LoaderHelper.GetPluginInstance<ITrackInformationPlugin>(file);
        }

        /// <summary>
        /// Every lyrics test asks for the same artist and title, collecting the results through
        /// results.Add.
        /// </summary>
        private static async Task<List<PluginLyricsResult>> DownloadLyrics(IHeliumPlugin plugin)
        {
            List<PluginLyricsResult> results = new List<PluginLyricsResult>();
            await plugin.DownloadLyrics(new PluginLyricsInput { Artist = "Mira Vale", Title = "Pier Lights" }, CancellationToken.None, results.Add);
            return results;
        }

        /// <summary>
        /// Records every update it receives, in arrival order, so the tests can tell search hits
        /// from the final completion entry.
        /// </summary>
        private class TrackCallback : ITrackCallback
        {
            public List<PluginTrackSearchResult> Results { get; } = new List<PluginTrackSearchResult>();

            public void TrackUpdateCallback(PluginTrackSearchResult data)
            {
                Results.Add(data);
            }
        }
    }
}
