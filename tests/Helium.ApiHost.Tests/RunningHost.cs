/*
 * Sets up what the host tests run against, with tests across the assembly never run in parallel
 * because they share ports, files and static settings. LibraryFolder makes a temp folder with a
 * web root, a music folder, a new SQLite library database built by the data layer's create
 * repository, and a JSON configuration pointing a host at that database and at a free loopback
 * port. DesktopApiHost owns one LibraryFolder, starts the API host from its configuration in
 * InitializeAsync and builds an HttpClient on the same port. LoginAsync and GetAsync wrap the
 * default user's login and token-bearing GET requests, and disposal runs in reverse: client, host,
 * then folder.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Api.Common;
using Helium.Api.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;
using Helium.Models;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Helium.ApiHost.Tests;

/// <summary>
/// A new SQLite library database (made by the data layer's own create code, default user's
/// password set) and the configuration file that points an API host at it, in a temp folder.
/// </summary>
public sealed class LibraryFolder : IDisposable
{
    /// <summary>
    /// A new GUID per instance, so two libraries never share a folder.
    /// </summary>
    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "helium-apihost-" + Guid.NewGuid().ToString("N"));

    public string ConfigFilePath => Path.Combine(Folder, "config.json");

    public string DatabasePath => Path.Combine(Folder, "library.db");

    public string MusicFolder => Path.Combine(Folder, "music");

    /// <summary>
    /// Chosen once, when the folder is made, and written into the config file, so the host and the
    /// clients agree on it.
    /// </summary>
    public int Port { get; } = FreePort();

    public LibraryFolder()
    {
        // The index.html text is what the service test looks for when it loads the web root.
        Directory.CreateDirectory(Path.Combine(Folder, "www"));
        Directory.CreateDirectory(MusicFolder);
        File.WriteAllText(Path.Combine(Folder, "www", "index.html"), "<html><body>Helium</body></html>");

        // The database is created by the data layer's own create repository, so its schema is the
        // one the host reads.
        var connectionData = new ConnectionData { DatabaseType = DatabaseTypes.SQLite, Filename = DatabasePath };
        var databaseHelpers = new DatabaseHelpers(null);
        using (var repository = new CreateDatabaseRepository(
                   new CreateDatabaseHelper(databaseHelpers) { DatabaseType = DatabaseTypes.SQLite },
                   databaseHelpers, new NoLogging(), new SqliteProps(), null, null))
        {
            repository.CreateDatabase(connectionData, true);
        }

        // Anonymous property names become the config's keys; Port is the free port and UseSsl
        // false, so clients reach the host over plain http on 127.0.0.1.
        File.WriteAllText(ConfigFilePath, JsonSerializer.Serialize(new
        {
            DataSource = new { DatabaseType = "SQLite", Filename = DatabasePath, PasswordFormat = "Plain" },
            Host = new { Port, UseSsl = false, DebugMode = false, ExtendedLogging = false },
            ApplicationPaths = new
            {
                AppRootPath = Folder,
                AppBinPath = Folder,
                ImageCacheRootPath = Path.Combine(Folder, "images"),
                WwwPath = Path.Combine(Folder, "www")
            },
            PathRedirects = new Dictionary<string, string>()
        }));
    }

    public void Dispose()
    {
        // Clears the data layer's connection pool before the delete; an IOException from the
        // delete is swallowed, leaving the temp folder behind rather than failing the test.
        Connection.ClearConnectionPool();
        try
        {
            Directory.Delete(Folder, true);
        }
        catch (IOException)
        {
        }
    }

    /// <summary>
    /// Binding to port 0 lets the OS assign a free loopback port; the listener is stopped at once
    /// so the host can bind that port itself.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Logging object with settable properties only, handed to the create repository.
    /// </summary>
    private sealed class NoLogging : IExtendedLogging
    {
        public string ActiveSql { get; set; }
        public string ActiveUrl { get; set; }
        public bool LogRemoteCalls { get; set; }
    }

    /// <summary>
    /// Public so tests can open the library through the data layer; SQLite pooling is off by
    /// default and the SQLite and MySQL timeouts are 30.
    /// </summary>
    public sealed class SqliteProps : IConnectionProps
    {
        public bool UseLicense => false;
        public bool ValidateConnections { get; set; }
        public bool CompressMySqlData { get; set; }
        public bool LocalFailover { get; set; }
        public int PingInterval { get; set; }
        public bool MySqlDisablePooling { get; set; }
        public bool SQLiteDisablePooling { get; set; } = true;
        public int SQLiteMaxPools { get; set; }
        public int MySqlMaxPools { get; set; }
        public int SQLiteTimeout { get; set; } = 30;
        public int MySqlTimeout { get; set; } = 30;
        public bool IsCreate { get; set; }
        public bool PostgreDisablePooling { get; set; }
        public int PostgreMaxPools { get; set; }
        public int PostgreTimeout { get; set; }
    }
}

/// <summary>
/// The API host as the desktop program's RemoteApi feature starts it:
/// <c>ApiHost.Create(new ApiHostArgs { ApiProduct = ApiProduct.Helium, ConfigFilePath }).StartAsync()</c>.
/// </summary>
public sealed class DesktopApiHost : IAsyncLifetime
{
    /// <summary>
    /// Built with the fixture, so the database and config file exist before InitializeAsync starts
    /// the host.
    /// </summary>
    public LibraryFolder Library { get; } = new();

    private Helium.Api.Common.ApiHost _host;

    public HttpClient Client { get; private set; }

    public Uri BaseUri => new($"http://127.0.0.1:{Library.Port}/");

    /// <summary>
    /// xUnit calls this once after construction and before the first test; the client is made only
    /// after StartAsync returns.
    /// </summary>
    public async Task InitializeAsync()
    {
        _host = Helium.Api.Common.ApiHost.Create(new ApiHostArgs
        {
            ApiProduct = ApiProduct.Helium,
            ConfigFilePath = Library.ConfigFilePath,
            CurrentDirectory = AppContext.BaseDirectory
        });
        await _host.StartAsync();
        Client = new HttpClient { BaseAddress = BaseUri };
    }

    /// <summary>
    /// The host is stopped before the folder is deleted, so it no longer uses the database file.
    /// </summary>
    public async Task DisposeAsync()
    {
        Client?.Dispose();
        await _host.StopAsync();
        Library.Dispose();
    }

    /// <summary>Logs in as the default user and returns the bearer token.</summary>
    public async Task<string> LoginAsync()
    {
        // Uses the default user's name and password; a refused login throws from
        // EnsureSuccessStatusCode.
        var response = await Client.PostAsJsonAsync("api/v2/auth/login", new { username = "Default", password = "admin" });
        response.EnsureSuccessStatusCode();
        using var body = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
        return body.RootElement.GetProperty("token").GetString();
    }

    /// <summary>
    /// With a null token no Authorization header is sent, which is how tests check that a route
    /// refuses anonymous callers.
    /// </summary>
    public async Task<HttpResponseMessage> GetAsync(string path, string token = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, path);
        if (token != null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return await Client.SendAsync(request);
    }
}
