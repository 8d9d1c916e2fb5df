/*
 * Drives a running API host over HTTP and SignalR, started as the desktop product starts it, on a
 * new SQLite library. All tests share one DesktopApiHost through the class fixture, so rows and
 * users they add stay in the database for later tests. Tests that need an id therefore insert
 * their own row and use the id SQLite returns. Most tests log in as the default user through
 * LoginAsync and pass the token to GetAsync, or call GetAsync without one to see how a route
 * treats anonymous callers. Some write straight into the database file, through the data layer's
 * UserService or a raw SQLite connection, then read the result back over HTTP.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.V4;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Logic.Services;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.ViewModels;
using Helium.Dal.Core.Helpers;
using Helium.Models;
using MetaBrainz.MusicBrainz;
using MetaBrainz.MusicBrainz.CoverArt;
using Microsoft.AspNetCore.SignalR.Client;
using MusicServices.StandIn;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace Helium.ApiHost.Tests;

/// <summary>
/// Jobs against the API host started as the desktop's RemoteApi starts it (ApiProduct.Helium) on a
/// new library database: log in (with the user's permissions), album routes v4 and v5, settings,
/// statistics, handshake, the share pages and their picture, the CD-rip lookup's MusicBrainz cover,
/// the remote hub, AI status, /mcp guard and the premium refusals of the refusing licence.
/// </summary>
public class DesktopHostTests : IClassFixture<DesktopApiHost>
{
    /// <summary>
    /// Created once by xUnit for all tests in the class and handed to each test instance through
    /// the constructor.
    /// </summary>
    private readonly DesktopApiHost _host;

    public DesktopHostTests(DesktopApiHost host) => _host = host;

    [Fact]
    public async Task Default_user_logs_in_and_a_wrong_password_is_refused()
    {
        string token = await _host.LoginAsync();
        Assert.False(string.IsNullOrEmpty(token));
        Assert.Equal(HttpStatusCode.OK, (await _host.GetAsync("api/v2/auth/verify", token)).StatusCode);

        // Posts through the client directly instead of LoginAsync, which would throw on the failed
        // status; a bad password must give 401.
        var wrong = await _host.Client.PostAsJsonAsync("api/v2/auth/login", new { username = "Default", password = "wrong" });
        Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
    }

    [Fact]
    public async Task Default_user_of_a_new_library_holds_every_permission_and_a_user_with_stored_permissions_only_those()
    {
        // Logs in and turns the user's permissions object in the login answer into name-to-flag
        // pairs; EnsureSuccessStatusCode makes a refused login fail the test here.
        async Task<Dictionary<string, bool>> PermissionsAtLogin(string username, string password)
        {
            var login = await _host.Client.PostAsJsonAsync("api/v2/auth/login", new { username, password });
            login.EnsureSuccessStatusCode();
            using var body = JsonDocument.Parse(await login.Content.ReadAsStringAsync());
            return body.RootElement.GetProperty("user").GetProperty("permissions").EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetBoolean());
        }

        var defaultUser = await PermissionsAtLogin("Default", "admin");
        // Every property of UserPermissionsViewModel must appear in the login answer, and every
        // one must be true for the default user; the key is passed as the message, so a failure
        // names the permission.
        Assert.Equal(typeof(UserPermissionsViewModel).GetProperties().Length, defaultUser.Count);
        Assert.All(defaultUser, p => Assert.True(p.Value, p.Key));

        // Adds the second user through the data layer straight into the host's database file, with
        // the fixture's SqliteProps, which turn SQLite pooling off; the running host then finds
        // the user at its next login.
        var connectionData = new ConnectionData { DatabaseType = DatabaseTypes.SQLite, Filename = _host.Library.DatabasePath };
        new UserService(new UserDataAccess(new DataAccessBase(connectionData, new LibraryFolder.SqliteProps()), new PasswordProvider())).Add(new NewUserRequest
        {
            DisplayName = "Guest",
            Username = "guest",
            Password = "listen",
            Permissions = new UserPermissionsViewModel { CanUseReleasesView = true, CanUseTracksView = true }
        });

        var guest = await PermissionsAtLogin("guest", "listen");
        // Property names come back camelCased; sorting the names of the true flags makes the
        // comparison independent of their order, and any other flag that is true fails it.
        Assert.Equal(new[] { "canUseReleasesView", "canUseTracksView" }, guest.Where(p => p.Value).Select(p => p.Key).Order());
    }

    [Fact]
    public async Task Share_page_picture_link_answers_the_artists_picture_as_a_jpeg()
    {
        // A 48 by 48 single-colour JPEG in the library folder becomes the artist's picture path.
        string picture = Path.Combine(_host.Library.Folder, "artist.jpg");
        using (var image = new Image<Rgba32>(48, 48, new Rgba32(30, 30, 200)))
            image.SaveAsJpeg(picture);
        long artistId;
        // Pooling=False makes Microsoft.Data.Sqlite close the file when the connection is
        // disposed, instead of keeping it open in a pool while the host uses the same database.
        using (var sqlite = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={_host.Library.DatabasePath};Pooling=False"))
        {
            sqlite.Open();
            using var command = sqlite.CreateCommand();
            // The INSERT yields no rows, so ExecuteScalar gets the new row id from the SELECT;
            // SQLite returns it as a 64-bit integer, hence the cast to long.
            command.CommandText = "INSERT INTO tblArtists (ArtistName, ArtistPicturePath) VALUES ('Shared Artist', $path); SELECT last_insert_rowid();";
            command.Parameters.AddWithValue("$path", picture);
            artistId = (long)command.ExecuteScalar();
        }

        // The page reads the artist as the requesting user (its token); the picture is fetched as a
        // link preview fetches it, without one.
        var page = await _host.GetAsync($"share/artist/{artistId}", await _host.LoginAsync());
        Assert.True(page.IsSuccessStatusCode, $"{(int)page.StatusCode} {await page.Content.ReadAsStringAsync()}");
        // Pulls the picture URL out of the og:image tag; the group captures everything up to the
        // closing quote.
        var ogImage = Regex.Match(await page.Content.ReadAsStringAsync(), "<meta property=\"og:image\" content=\"([^\"]+)\"");
        Assert.True(ogImage.Success);

        // The attribute value is HTML-encoded, so an encoded ampersand in a query string must be
        // decoded before the request; no Authorization header goes with it.
        var answer = await _host.Client.GetAsync(WebUtility.HtmlDecode(ogImage.Groups[1].Value));
        Assert.True(answer.IsSuccessStatusCode, $"{(int)answer.StatusCode} {await answer.Content.ReadAsStringAsync()}");
        Assert.Equal("image/jpeg", answer.Content.Headers.ContentType?.MediaType);
        byte[] bytes = await answer.Content.ReadAsByteArrayAsync();
        // A JPEG file begins with the bytes FF D8, so the answer must be actual JPEG data and not
        // only labelled as such.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
    }

    [Theory]
    [InlineData("INSERT INTO tblAlbums (AlbumName, AlbumArtist) VALUES ('Visited Album', 'Visited Artist')", "share/album/", "Visited Album")]
    [InlineData("INSERT INTO tblArtists (ArtistName) VALUES ('Visited Artist')", "share/artist/", "Visited Artist")]
    public async Task Album_and_artist_share_pages_answer_a_visitor_without_a_token(string insert, string route, string title)
    {
        long id;
        using (var sqlite = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={_host.Library.DatabasePath};Pooling=False"))
        {
            sqlite.Open();
            using var command = sqlite.CreateCommand();
            command.CommandText = insert + "; SELECT last_insert_rowid();";
            // Each InlineData row supplies its own INSERT; the appended SELECT returns that row's
            // id, which the share route then takes.
            id = (long)command.ExecuteScalar();
        }

        // No token is passed, so the page must answer an anonymous visitor with 200 and carry the
        // inserted name in its og:title tag.
        var page = await _host.GetAsync(route + id);
        Assert.True(page.StatusCode == HttpStatusCode.OK, $"{(int)page.StatusCode} {await page.Content.ReadAsStringAsync()}");
        Assert.Contains($"<meta property=\"og:title\" content=\"{title}\" />", await page.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Cd_rip_lookup_keeps_the_MusicBrainz_release_cover_and_answers_its_bytes()
    {
        // The music-services stand-in with the downloaders' test data; the API host itself sets the plug-ins' temp folder.
        string data = Path.Combine(AppContext.BaseDirectory, "TestData");
        // Starts a local HTTP server serving the files under TestData and returns its base URL.
        var standIn = new Uri(StandInServer.Start(data));
        // These MusicBrainz and cover-art defaults are static, so from here on every query and
        // cover lookup in the test process goes to the local server; the assembly-wide ban on
        // parallel tests keeps this from reaching a test running at the same time.
        Query.DefaultUrlScheme = CoverArt.DefaultUrlScheme = standIn.Scheme;
        Query.DefaultServer = CoverArt.DefaultServer = standIn.Host;
        Query.DefaultPort = CoverArt.DefaultPort = standIn.Port;
        // The same release id goes to the detail route and to the cover route below.
        const string release = "3f2b7c1e-5a4d-4c8b-9e61-0a1b2c3d4e5f";
        string token = await _host.LoginAsync();

        var detail = await _host.GetAsync($"api/v5/cdripdownload/releases/MusicBrainz/{release}", token);
        // The detail must report hasCoverArt true before the cover route is asked for its bytes.
        Assert.True(detail.IsSuccessStatusCode, $"{(int)detail.StatusCode} {await detail.Content.ReadAsStringAsync()}");
        using (var body = JsonDocument.Parse(await detail.Content.ReadAsStringAsync()))
            Assert.True(body.RootElement.GetProperty("hasCoverArt").GetBoolean());

        var cover = await _host.GetAsync($"api/v5/cdripdownload/coverart?source=MusicBrainz&releaseId={release}", token);
        Assert.True(cover.IsSuccessStatusCode, $"{(int)cover.StatusCode}");
        // The answer must equal the PNG file from the test data byte for byte, so the host passes
        // the cover through without re-encoding it.
        Assert.Equal(File.ReadAllBytes(Path.Combine(data, "images", "caa-night-harbour-front.png")), await cover.Content.ReadAsByteArrayAsync());
    }

    [Theory]
    [InlineData("api/v4/albums")]
    [InlineData("api/v4/albums/artist/1")]
    [InlineData("api/v4/artist/albums/1")]
    [InlineData("api/v4/albums/genre/1")]
    [InlineData("api/v4/albums/year/2001")]
    [InlineData("api/v4/albums/label/1")]
    [InlineData("api/v4/albums/letter/A")]
    [InlineData("api/v4/albums/collection/1")]
    [InlineData("api/v4/albums/added/2024-01-01")]
    [InlineData("api/v4/albums/search/abba")]
    [InlineData("api/v4/albums/favourites")]
    [InlineData("api/v5/albums")]
    [InlineData("api/v5/albums/artist/1")]
    [InlineData("api/v5/albums/genre/1")]
    [InlineData("api/v5/albums/year/2001")]
    [InlineData("api/v5/albums/label/1")]
    [InlineData("api/v5/albums/letter/A")]
    [InlineData("api/v5/albums/collection/1")]
    [InlineData("api/v5/albums/added/2024-01-01")]
    [InlineData("api/v5/albums/search/abba")]
    [InlineData("api/v5/albums/favourites")]
    [InlineData("api/v5/settings/library")]
    [InlineData("api/v5/statistics/all")]
    public async Task Library_routes_answer_a_logged_in_user_and_refuse_anyone_else(string path)
    {
        // Each path is asked twice: with the default user's token it must succeed, and without one
        // it must answer 401; a failing answer's message names the path, status and body.
        string token = await _host.LoginAsync();

        var answer = await _host.GetAsync(path, token);
        Assert.True(answer.IsSuccessStatusCode, $"{path}: {(int)answer.StatusCode} {await answer.Content.ReadAsStringAsync()}");
        Assert.Equal(HttpStatusCode.Unauthorized, (await _host.GetAsync(path)).StatusCode);
    }

    [Fact]
    public async Task Handshake_answers_without_login()
    {
        var handshake = await _host.GetAsync("api/v5/handshake");
        handshake.EnsureSuccessStatusCode();
        using var body = JsonDocument.Parse(await handshake.Content.ReadAsStringAsync());
        // Called without a token; the answer must still be 200 and carry a non-empty authKey.
        Assert.False(string.IsNullOrEmpty(body.RootElement.GetProperty("authKey").GetString()));
    }

    [Fact]
    public async Task Remote_hub_relays_a_remote_command_to_the_desktop_player()
    {
        string token = await _host.LoginAsync();
        // Both connections act as the same default user; SignalR's AccessTokenProvider hands the
        // token to each connection it builds.
        HubConnection Connect() => new HubConnectionBuilder()
            .WithUrl(new Uri(_host.BaseUri, "hubs/remote"), options => options.AccessTokenProvider = () => Task.FromResult(token))
            .Build();

        await using var desktop = Connect();
        // RunContinuationsAsynchronously keeps the awaiting test code off SignalR's receive thread
        // when the handler sets the result.
        var played = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The handler is registered before StartAsync, so a Play message can't arrive before
        // anything listens for it.
        desktop.On("Play", () => played.TrySetResult(true));
        await desktop.StartAsync();

        await using var remote = Connect();
        await remote.StartAsync();
        await remote.InvokeAsync("Play");

        // WaitAsync throws a TimeoutException after ten seconds if Play never reaches the desktop
        // connection.
        Assert.True(await played.Task.WaitAsync(TimeSpan.FromSeconds(10)));

        // The library-scan hub belongs to the Streamer product only.
        Assert.Equal(HttpStatusCode.NotFound, (await _host.Client.PostAsync("hubs/db/negotiate?negotiateVersion=1", null)).StatusCode);
    }

    [Fact]
    public async Task Ai_status_reports_not_premium_and_premium_routes_refuse()
    {
        string token = await _host.LoginAsync();

        var status = await _host.GetAsync("api/v5/ai/status", token);
        status.EnsureSuccessStatusCode();
        using (var body = JsonDocument.Parse(await status.Content.ReadAsStringAsync()))
        {
            Assert.False(body.RootElement.GetProperty("isReady").GetBoolean());
            // The status route answers 200 even without premium, reporting isReady false with the
            // reason NotPremium.
            Assert.Equal("NotPremium", body.RootElement.GetProperty("notReadyReason").GetString());
        }

        // Premium routes answer 402 Payment Required to a logged-in user, for GET routes and for
        // the POST chat route alike.
        Assert.Equal(HttpStatusCode.PaymentRequired, (await _host.GetAsync("api/v5/initialkeys", token)).StatusCode);
        Assert.Equal(HttpStatusCode.PaymentRequired, (await _host.GetAsync("api/v5/ai/history", token)).StatusCode);

        var chat = new HttpRequestMessage(HttpMethod.Post, "api/v5/ai/chat") { Content = JsonContent.Create(new { message = "hello" }) };
        chat.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        Assert.Equal(HttpStatusCode.PaymentRequired, (await _host.Client.SendAsync(chat)).StatusCode);
    }

    [Fact]
    public async Task Mcp_is_refused_on_the_public_port()
    {
        var request = new HttpRequestMessage(HttpMethod.Post, "mcp")
        {
            Content = JsonContent.Create(new { jsonrpc = "2.0", id = 1, method = "tools/list" })
        };
        // The request is a JSON-RPC tools/list call carrying some bearer value; /mcp on this port
        // must answer 403 to it.
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "not-a-conversation");

        Assert.Equal(HttpStatusCode.Forbidden, (await _host.Client.SendAsync(request)).StatusCode);
    }
}
