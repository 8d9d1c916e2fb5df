/*
 * Exercises the HTTP and SignalR routes of a host shared through the class fixture, over a scanned
 * library that the assertions expect to hold two albums, two artists, three tracks, two genres and
 * one label. The private helpers fetch a route, assert success and parse the body, or look up an
 * id by exact name so later requests can address one item. Because the fixture host lives for the
 * whole class, writes such as a favourite or a new playlist persist into later tests; the scan
 * test builds its own host so the shared library keeps its three tracks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;

namespace Helium.Api.Tests
{
    /// <summary>
    /// Jobs of the Remote.Api program, each as requests to the running host (RemoteApiHost) over a
    /// scanned SQLite library; then the rules under them (token checks, paging, sorting, filters).
    /// </summary>
    public class RemoteApiTests : IClassFixture<RemoteApiHost>
    {
        /// <summary>
        /// One instance is shared by all tests in this class through IClassFixture, so any state a
        /// test changes on it stays changed for the rest.
        /// </summary>
        private readonly RemoteApiHost _host;

        public RemoteApiTests(RemoteApiHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The assertion message carries the URL and the numeric status, so a failing test shows
        /// which route answered what; the body is then parsed and its root element returned.
        /// </summary>
        private async Task<JsonElement> Get(HttpClient client, string url)
        {
            var response = await client.GetAsync(url);
            Assert.True(response.IsSuccessStatusCode, url + " answered " + (int)response.StatusCode);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        /// <summary>
        /// Projects each array element to the string value of one property, "name" by default; an
        /// element without that property makes GetProperty throw.
        /// </summary>
        private static List<string> Names(JsonElement list, string property = "name") =>
            list.EnumerateArray().Select(e => e.GetProperty(property).GetString()).ToList();

        /// <summary>
        /// Looks the album up by exact name in the default listing; First throws when no album of
        /// that name appears there.
        /// </summary>
        private async Task<int> AlbumId(HttpClient client, string name)
        {
            var albums = await Get(client, "/api/v4/albums");
            return albums.GetProperty("albums").EnumerateArray().First(a => a.GetProperty("name").GetString() == name).GetProperty("id").GetInt32();
        }

        /// <summary>
        /// Same lookup as AlbumId, over the artists listing.
        /// </summary>
        private async Task<int> ArtistId(HttpClient client, string name)
        {
            var artists = await Get(client, "/api/v4/artists");
            return artists.GetProperty("artists").EnumerateArray().First(a => a.GetProperty("name").GetString() == name).GetProperty("id").GetInt32();
        }

        /// <summary>
        /// Same lookup over the tracks listing; tracks are matched on their "name" property, which
        /// holds the title.
        /// </summary>
        private async Task<int> TrackId(HttpClient client, string title)
        {
            var tracks = await Get(client, "/api/v4/tracks");
            return tracks.GetProperty("tracks").EnumerateArray().First(t => t.GetProperty("name").GetString() == title).GetProperty("id").GetInt32();
        }

        [Fact]
        public async Task DefaultUserLogsInAndAWrongPasswordIsForbidden()
        {
            var token = await _host.Login();
            Assert.False(string.IsNullOrEmpty(token));

            // Through HTTP the wrong password comes back as 403 Forbidden, while the service in
            // LoginTests throws UnauthorizedAccessException for the same input.
            var wrong = await _host.Client().PostAsJsonAsync("/api/v4/auth/login", new { Username = "Default", Password = "wrong" });
            Assert.Equal(HttpStatusCode.Forbidden, wrong.StatusCode);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("not-a-token")]
        public async Task RoutesRefuseRequestsWithoutAValidToken(string token)
        {
            // With a null token Client presumably sends no credentials; both that and a malformed
            // token are expected to get 401.
            var response = await _host.Client(token).GetAsync("/api/v4/albums");

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        }

        [Fact]
        public async Task AlbumsAreListedPagedAndSorted()
        {
            var client = await _host.LoggedIn();

            var all = await Get(client, "/api/v4/albums");
            // totalItems counts the whole library, two albums, whatever page is returned.
            Assert.Equal(2, all.GetProperty("pagination").GetProperty("totalItems").GetInt32());

            // Sorted ascending, the albums are "Album One" then "Album Two"; StartIndex=1 with
            // PageSize=1 returns only the second, and with two albums nothing remains after it, so
            // itemsLeft is 0.
            var page = await Get(client, "/api/v4/albums?StartIndex=1&PageSize=1&SortField=Album&SortOrder=Ascending");
            Assert.Equal(new[] { "Album Two" }, Names(page.GetProperty("albums")));
            Assert.Equal(0, page.GetProperty("pagination").GetProperty("itemsLeft").GetInt32());

            var descending = await Get(client, "/api/v4/albums?SortField=Album&SortOrder=Descending");
            Assert.Equal(new[] { "Album Two", "Album One" }, Names(descending.GetProperty("albums")));
        }

        /// <summary>
        /// FreeText matching ignores case ("two" finds "Album Two") and also matches the album
        /// artist ("ARTIST A" finds "Album One"). Sorting by year descending puts "Album One"
        /// first, consistent with its tracks being from 2001 and "Album Two" from 1999.
        /// </summary>
        [Theory]
        [InlineData("FreeText=two", "Album Two")]
        [InlineData("FreeText=ARTIST%20A", "Album One")]
        [InlineData("ReleaseYear=1999", "Album Two")]
        [InlineData("SortField=Year&SortOrder=Descending&PageSize=1", "Album One")]
        public async Task AlbumFiltersNarrowTheList(string query, string expected)
        {
            var client = await _host.LoggedIn();

            Assert.Equal(new[] { expected }, Names((await Get(client, "/api/v4/albums?" + query)).GetProperty("albums")));
        }

        [Fact]
        public async Task TracksArePagedWithItemsLeft()
        {
            var client = await _host.LoggedIn();

            // With three tracks, StartIndex=2 leaves a single track even though PageSize is 2, and
            // none after it.
            var page = await Get(client, "/api/v4/tracks?StartIndex=2&PageSize=2");
            Assert.Single(page.GetProperty("tracks").EnumerateArray());
            Assert.Equal(0, page.GetProperty("pagination").GetProperty("itemsLeft").GetInt32());
        }

        [Fact]
        public async Task TracksByYearAndByArtistAreFilteredAndPaged()
        {
            var client = await _host.LoggedIn();

            // PageSize=1 limits the returned rows to one, but totalItems still reports the two
            // tracks from 2001.
            var page = await Get(client, "/api/v4/tracks/byyear/2001?PageSize=1");
            Assert.Single(page.GetProperty("tracks").EnumerateArray());
            Assert.Equal(2, page.GetProperty("pagination").GetProperty("totalItems").GetInt32());
            // FreeText also takes a partial title: "Secon" matches only "Second".
            Assert.Equal(new[] { "Second" }, Names((await Get(client, "/api/v4/tracks/byyear/2001?FreeText=Secon")).GetProperty("tracks")));
            var artist = await ArtistId(client, "Artist A");
            // Artist A has two tracks, so skipping one with StartIndex=1 leaves exactly one.
            Assert.Single((await Get(client, "/api/v4/tracks/byartist/" + artist + "?StartIndex=1")).GetProperty("tracks").EnumerateArray());
        }

        [Fact]
        public async Task ArtistsTracksLabelsAndPlaylistsAreListed()
        {
            var client = await _host.LoggedIn();

            // The names are sorted here, so the order the route returns is not part of the check.
            Assert.Equal(new[] { "Artist A", "Artist B" }, Names((await Get(client, "/api/v4/artists")).GetProperty("artists")).OrderBy(n => n));
            var tracks = await Get(client, "/api/v4/tracks?PageSize=2");
            // Two rows on the page, while totalItems reports all three tracks.
            Assert.Equal(2, tracks.GetProperty("tracks").GetArrayLength());
            Assert.Equal(3, tracks.GetProperty("pagination").GetProperty("totalItems").GetInt32());
            Assert.Equal(new[] { "Test Label" }, Names((await Get(client, "/api/v4/labels")).GetProperty("labels")));
            // Only the shape is checked: the playlists route answers with a bare JSON array, not
            // an object wrapping one.
            Assert.Equal(JsonValueKind.Array, (await Get(client, "/api/v4/playlists")).ValueKind);
        }

        [Fact]
        public async Task GenresAreListedAndThePremiumListIsRefused()
        {
            var client = await _host.LoggedIn();

            // Unlike the other lists, genres/all returns a bare array, so Names is applied to the
            // root element.
            Assert.Equal(new[] { "Jazz", "Rock" }, Names(await Get(client, "/api/v4/genres/all")).OrderBy(n => n));
            // The refusing licence: the premium check throws and the controller answers 500.
            Assert.Equal(HttpStatusCode.InternalServerError, (await client.GetAsync("/api/v4/genres")).StatusCode);
        }

        [Fact]
        public async Task YearsAndAlbumsByYearAreListed()
        {
            var client = await _host.LoggedIn();

            // The years are compared without sorting, so the route itself must return them in
            // ascending order.
            var years = (await Get(client, "/api/v4/years")).EnumerateArray().Select(y => y.GetInt32()).ToList();
            Assert.Equal(new[] { 1999, 2001 }, years);
            Assert.Equal(new[] { "Album Two" }, Names((await Get(client, "/api/v4/albums/byyear/1999")).GetProperty("albums")));
        }

        [Fact]
        public async Task FoldersAreBrowsedFromTheRoot()
        {
            var client = await _host.LoggedIn();

            Assert.NotEmpty((await Get(client, "/api/v4/folders/root")).EnumerateArray());
            // This folder route is under v2 and takes the absolute folder path, URL-encoded
            // because it contains separators; the path is built from the host's MusicFolder so it
            // matches what was scanned.
            var folder = await Get(client, "/api/v2/folders/bypath?Path=" + WebUtility.UrlEncode(System.IO.Path.Combine(_host.MusicFolder, "Artist A", "Album One")));
            Assert.Equal(new[] { "First", "Second" }, Names(folder.GetProperty("tracks")).OrderBy(n => n));
        }

        [Fact]
        public async Task AlbumAndArtistDetailsAreRead()
        {
            var client = await _host.LoggedIn();

            // The album's tracks are compared in route order, First before Second, unlike the
            // sorted folder listing above.
            var album = await Get(client, "/api/v4/albums/" + await AlbumId(client, "Album One"));
            Assert.Equal("Artist A", album.GetProperty("albumArtist").GetString());
            Assert.Equal(new[] { "First", "Second" }, Names(album.GetProperty("tracks")));

            // Artist details wrap the artist in an "artist" object and list its albums under
            // "discography".
            var artist = await Get(client, "/api/v4/artists/details/" + await ArtistId(client, "Artist B"));
            Assert.Equal("Artist B", artist.GetProperty("artist").GetProperty("name").GetString());
            Assert.Equal(new[] { "Album Two" }, Names(artist.GetProperty("discography")));
        }

        [Fact]
        public async Task AlbumsAreListedByArtistGenreAndLabel()
        {
            var client = await _host.LoggedIn();

            Assert.Equal(new[] { "Album One" }, Names((await Get(client, "/api/v4/albums/byartist/" + await ArtistId(client, "Artist A"))).GetProperty("albums")));
            var genres = await Get(client, "/api/v4/genres/all");
            // The genre id is found by name in genres/all, since genres are not looked up by a
            // helper.
            var jazz = genres.EnumerateArray().First(g => g.GetProperty("name").GetString() == "Jazz").GetProperty("id").GetInt32();
            Assert.Equal(new[] { "Album Two" }, Names((await Get(client, "/api/v4/albums/bygenre/" + jazz)).GetProperty("albums")));
            // The first label is taken; the library has only "Test Label", and both albums are
            // expected under it.
            var label = (await Get(client, "/api/v4/labels")).GetProperty("labels")[0].GetProperty("id").GetInt32();
            Assert.Equal(new[] { "Album One", "Album Two" }, Names((await Get(client, "/api/v4/albums/bylabel/" + label)).GetProperty("albums")).OrderBy(n => n));
        }

        [Fact]
        public async Task AlbumsArtistsAndTracksAreSearched()
        {
            var client = await _host.LoggedIn();

            Assert.Equal(new[] { "Album Two" }, Names((await Get(client, "/api/v4/albums/search/Two")).GetProperty("albums")));
            // Search matches a fragment inside a name: "ist B" matches only "Artist B".
            Assert.Equal(new[] { "Artist B" }, Names((await Get(client, "/api/v4/artists/search/ist B")).GetProperty("artists")));
            Assert.Equal(new[] { "Second" }, Names((await Get(client, "/api/v4/tracks/search/Secon")).GetProperty("tracks")));
        }

        [Fact]
        public async Task AFavouriteAndARatingAreSetAndReadBack()
        {
            var client = await _host.LoggedIn();
            var album = await AlbumId(client, "Album Two");
            var track = await TrackId(client, "Third");

            // Both setters are plain GET requests; on the shared host the favourite and rating
            // remain set for the later tests.
            Assert.True((await client.GetAsync("/api/v4/albums/setfavourite/" + album)).IsSuccessStatusCode);
            Assert.True((await client.GetAsync("/api/v4/tracks/setrating/" + track + "/4")).IsSuccessStatusCode);

            Assert.Equal(new[] { "Album Two" }, Names((await Get(client, "/api/v4/albums/favourites")).GetProperty("albums")));
            // Ratings are set in half stars (0-10) and stored and read on the 0-255 scale: 4 is 102.
            Assert.Equal(102, (await Get(client, "/api/v4/tracks/" + track)).GetProperty("rating").GetInt32());
        }

        [Fact]
        public async Task AlbumAndArtistImagesAreServed()
        {
            var client = await _host.LoggedIn();

            foreach (var url in new[] { "/api/v4/images/album/" + await AlbumId(client, "Album One"), "/api/v4/images/artist/" + await ArtistId(client, "Artist A") })
            {
                var response = await client.GetAsync(url);
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("image/jpeg", response.Content.Headers.ContentType.MediaType);
                var bytes = await response.Content.ReadAsByteArrayAsync();
                // The first two bytes must be FF D8, the JPEG start-of-image marker, so the body
                // is image data and not an error page.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
            }

            // No picture: the controller answers 500.
            Assert.Equal(HttpStatusCode.InternalServerError, (await client.GetAsync("/api/v4/images/artist/" + await ArtistId(client, "Artist B"))).StatusCode);
        }

        [Fact]
        public async Task ATrackIsStreamedWholeAndByRange()
        {
            var client = await _host.LoggedIn();
            var track = await TrackId(client, "First");
            // The source file is read from disk so the streamed bytes can be compared exactly.
            var file = await System.IO.File.ReadAllBytesAsync(System.IO.Path.Combine(_host.MusicFolder, "Artist A", "Album One", "01.mp3"));

            var whole = await client.GetAsync("/api/v4/stream/" + track);
            Assert.Equal("audio/mpeg", whole.Content.Headers.ContentType.MediaType);
            Assert.Equal(file, await whole.Content.ReadAsByteArrayAsync());

            var request = new HttpRequestMessage(HttpMethod.Get, "/api/v4/stream/" + track);
            // HTTP ranges are inclusive, so bytes 10 to 19 are ten bytes, matching
            // Skip(10).Take(10) below.
            request.Headers.Range = new RangeHeaderValue(10, 19);
            var part = await client.SendAsync(request);
            // A range request must answer 206 Partial Content rather than 200.
            Assert.Equal(HttpStatusCode.PartialContent, part.StatusCode);
            Assert.Equal(file.Skip(10).Take(10), await part.Content.ReadAsByteArrayAsync());
        }

        [Fact]
        public async Task APlaylistIsCreatedFilledMovedAndDeleted()
        {
            var client = await _host.LoggedIn();

            var created = await client.PostAsJsonAsync("/api/v2/playlists/add", new { Name = "Road", Shared = false });
            // The create route answers with the new playlist, whose "id" addresses it in the later
            // calls.
            var playlist = JsonDocument.Parse(await created.Content.ReadAsStringAsync()).RootElement.GetProperty("id").GetInt32();
            // The body of addtrack is just the track id serialised as a JSON number.
            Assert.True((await client.PostAsJsonAsync($"/api/v2/playlists/{playlist}/addtrack", await TrackId(client, "Third"))).IsSuccessStatusCode);
            Assert.Equal(new[] { "Third" }, Names((await Get(client, "/api/v4/tracks/byplaylist/" + playlist)).GetProperty("tracks")));

            var folder = await client.PostAsJsonAsync("/api/v2/playlists/addfolder", new { Name = "Trips" });
            // The folder route answers with the id nested under "current", unlike the playlist
            // route's top-level "id".
            var folderId = JsonDocument.Parse(await folder.Content.ReadAsStringAsync()).RootElement.GetProperty("current").GetProperty("id").GetInt32();
            // Moving the playlist into the folder makes it appear in the folder listing below.
            Assert.True((await client.PostAsJsonAsync("/api/v2/playlists/move", new { SourceId = playlist, DestinationId = folderId })).IsSuccessStatusCode);
            Assert.Equal(new[] { "Road" }, Names((await Get(client, "/api/v4/playlists/folder/" + folderId)).GetProperty("playlists")));

            // Delete is a POST with no body; afterwards the folder lists no playlists.
            Assert.True((await client.PostAsync("/api/v2/playlists/delete/" + playlist, null)).IsSuccessStatusCode);
            Assert.Empty((await Get(client, "/api/v4/playlists/folder/" + folderId)).GetProperty("playlists").EnumerateArray());
        }

        [Fact]
        public async Task ThePlayerHubConnectsWithAToken()
        {
            var token = await _host.Login();
            var connection = new HubConnectionBuilder()
                .WithUrl(new System.Uri(_host.Factory.Server.BaseAddress, "hubs/player"), options =>
                {
                    // Long polling runs over the plain HTTP handler the in-memory test server
                    // creates, which the factory below supplies in place of a network connection.
                    options.Transports = HttpTransportType.LongPolling;
                    options.HttpMessageHandlerFactory = _ => _host.Factory.Server.CreateHandler();
                    // The hub is reached with the same bearer token the HTTP routes use.
                    options.AccessTokenProvider = () => Task.FromResult(token);
                })
                .Build();

            await connection.StartAsync();
            Assert.Equal(HubConnectionState.Connected, connection.State);
            await connection.DisposeAsync();
        }

        [Fact]
        public async Task AlbumsCountTheirTracksAndTracksCarryTheirYear()
        {
            var client = await _host.LoggedIn();

            var albums = (await Get(client, "/api/v4/albums?SortField=Album&SortOrder=Ascending")).GetProperty("albums");
            // In ascending album order, "Album One" counts two tracks and "Album Two" one.
            Assert.Equal(new[] { 2, 1 }, albums.EnumerateArray().Select(a => a.GetProperty("totalItems").GetInt32()));
            var tracks = (await Get(client, "/api/v4/tracks")).GetProperty("tracks");
            // The years are sorted before comparing: one track from 1999 and two from 2001.
            Assert.Equal(new[] { 1999, 2001, 2001 }, tracks.EnumerateArray().Select(t => t.GetProperty("releaseYear").GetInt32()).OrderBy(y => y));
        }

        [Fact]
        public async Task AScanThroughTheDatabaseHubAddsTracksForTheUser()
        {
            // A separate host, disposed at the end, so the added track does not change the counts
            // the shared host's tests expect.
            using var host = new RemoteApiHost();
            var folder = System.IO.Path.Combine(host.Folder, "New");
            System.IO.Directory.CreateDirectory(folder);
            // A copy of Album Two's track is placed in a new folder, giving the scan exactly one
            // new file.
            System.IO.File.Copy(System.IO.Path.Combine(host.MusicFolder, "Artist B", "Album Two", "01.mp3"), System.IO.Path.Combine(folder, "copy.mp3"));
            var token = await host.Login();
            var connection = new HubConnectionBuilder()
                .WithUrl(new System.Uri(host.Factory.Server.BaseAddress, "hubs/db"), options =>
                {
                    options.Transports = HttpTransportType.LongPolling;
                    options.HttpMessageHandlerFactory = _ => host.Factory.Server.CreateHandler();
                    options.AccessTokenProvider = () => Task.FromResult(token);
                })
                .Build();
            // Starts at zero, so each WaitAsync below only completes after a progress message
            // reports the scan finished.
            var finished = new System.Threading.SemaphoreSlim(0);
            connection.On<JsonElement>("ProgressChanged", progress =>
            {
                if (progress.GetProperty("finished").GetBoolean())
                    finished.Release();
            });
            await connection.StartAsync();

            // The progress of a scan reaches the client after the hub call has returned; a second
            // scan (a rescan of the same folder) runs the same way.
            for (var scan = 0; scan < 2; scan++)
            {
                await connection.InvokeAsync("AddOrUpdate", folder);
                // Fails the test if no finished report arrives within 30 seconds.
                Assert.True(await finished.WaitAsync(System.TimeSpan.FromSeconds(30)));
            }
            await connection.DisposeAsync();

            var tracks = await Get(host.Client(token), "/api/v4/tracks");
            // Three scanned tracks plus the copy give four; the second scan of the same folder
            // adds no duplicate.
            Assert.Equal(4, tracks.GetProperty("pagination").GetProperty("totalItems").GetInt32());
        }
    }
}
