/*
 * Builds a throwaway library for end-to-end API tests in several steps. It creates a SQLite
 * database and fills it by running the real library scan over MP3s written for the test. It then
 * gives one artist a picture path straight in SQL and writes a config that points at the file.
 * Finally it starts the Remote.Api host through WebApplicationFactory while the working directory
 * is the temp folder. Tests then call Login or LoggedIn to get a bearer-authenticated HttpClient.
 * The order matters: the database must be complete and the pool cleared before the host opens it,
 * and Dispose must stop the host before deleting the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;
using Helium.Models;
using Helium.Tests.Shared;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using ZalreLia;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Factories;
using ZalreLia.Helpers;
using ZalreLia.Mocks;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.Api.Tests
{
    /// <summary>
    /// The Remote.Api program (its Main, StreamerHostBuilder and Startup) run in-process by
    /// WebApplicationFactory over a SQLite library that the library scan filled from tagged MP3s:
    /// two albums by two artists (genres Rock and Jazz, years 2001 and 1999, label "Test Label"),
    /// the first with a cover picture. The sample configuration is written beside it, pointed at
    /// that database, and read from the working directory as the program reads it.
    /// </summary>
    public sealed class RemoteApiHost : IDisposable
    {
        /// <summary>
        /// Environment.CurrentDirectory is process-wide. Hosts constructed in parallel take this
        /// lock so that none of them starts while another one's folder is the current directory.
        /// </summary>
        private static readonly object WorkingDirectoryLock = new object();

        /// <summary>
        /// A dash-free GUID makes the folder unique per host; the database, music, picture, cache
        /// and config all live under it.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "helium-remote-" + Guid.NewGuid().ToString("N"));
        public string MusicFolder => Path.Combine(Folder, "Music");
        public string DatabaseFile => Path.Combine(Folder, "library.db");
        public string ArtistPicture { get; }
        public WebApplicationFactory<Remote.Api.Program> Factory { get; }

        public RemoteApiHost()
        {
            Directory.CreateDirectory(MusicFolder);
            var connectionData = new ConnectionData { DatabaseType = DatabaseTypes.SQLite, Filename = DatabaseFile };
            var props = new TestConnectionProps();
            var databaseHelpers = new DatabaseHelpers(null);
            using (var create = new CreateDatabaseRepository(new CreateDatabaseHelper(databaseHelpers) { DatabaseType = DatabaseTypes.SQLite },
                       databaseHelpers, new TestLogging(), props, null, null))
            {
                // Creates an empty library schema in DatabaseFile before the scan adds rows to it.
                create.CreateDatabase(connectionData, true);
            }

            // The scan needs the users table that creation filled, so it must run after
            // CreateDatabase.
            Scan(connectionData, props);
            ArtistPicture = Path.Combine(Folder, "artist-a.jpg");
            using (var image = new Image<Rgba32>(48, 48, new Rgba32(30, 30, 200)))
            {
                image.SaveAsJpeg(ArtistPicture);
            }

            // The artist's picture as the desktop program stores it when one is set.
            using (var sqlite = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + DatabaseFile))
            {
                sqlite.Open();
                using var command = sqlite.CreateCommand();
                // The name literal must match the artist tag written in Scan, or no row is updated
                // and the artist keeps no picture.
                command.CommandText = "UPDATE tblArtists SET ArtistPicturePath = $path WHERE ArtistName = 'Artist A'";
                command.Parameters.AddWithValue("$path", ArtistPicture);
                command.ExecuteNonQuery();
            }
            // Clears the pooled connections opened during the scan and the update, so the host
            // opens the file with fresh connections.
            Connection.ClearConnectionPool();

            // Replace swaps the quoted "library.db" value for the JSON-escaped absolute path and
            // fills the empty ImageCacheRootPath with a cache folder under Folder. If the sample
            // file does not contain these exact texts, Replace leaves them unchanged and throws no
            // error.
            var config = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "streamer.config.json"))
                .Replace("\"library.db\"", JsonSerializer.Serialize(DatabaseFile))
                .Replace("\"ImageCacheRootPath\": \"\"", "\"ImageCacheRootPath\": " + JsonSerializer.Serialize(Path.Combine(Folder, "cache")));
            File.WriteAllText(Path.Combine(Folder, "streamer.config.json"), config);

            lock (WorkingDirectoryLock)
            {
                var previous = Environment.CurrentDirectory;
                // The program reads streamer.config.json from the working directory, so the folder
                // must be current while the host is being built.
                Environment.CurrentDirectory = Folder;
                try
                {
                    // The content root the factory would guess (beside a solution file) is no folder here.
                    Environment.SetEnvironmentVariable("ASPNETCORE_TEST_CONTENTROOT_REMOTE_API", Folder);
                    // As `dotnet run` starts it (Production): no start-up validation of registrations
                    // nothing resolves (IAlbumHandlingHelpers needs the older IRepositoryBase).
                    Factory = new WebApplicationFactory<Remote.Api.Program>()
                        .WithWebHostBuilder(builder => builder.UseEnvironment("Production"));
                    // Reading Server makes the factory build and start the host now, while the
                    // working directory and environment variable are still set; ToString only
                    // touches the property.
                    Factory.Server.ToString();
                }
                finally
                {
                    // Restored in finally, so a host that fails to start does not leave the
                    // process in the temp folder.
                    Environment.CurrentDirectory = previous;
                }
            }
        }

        /// <summary>
        /// Each call returns a new client from the same running host; the Authorization header is
        /// added only when a token is given.
        /// </summary>
        public HttpClient Client(string token = null)
        {
            var client = Factory.CreateClient();
            if (token != null)
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            return client;
        }

        /// <summary>
        /// The defaults are the default user's name and the password that database creation sets.
        /// </summary>
        public async Task<string> Login(string username = "Default", string password = "admin")
        {
            var response = await Client().PostAsJsonAsync("/api/v4/auth/login", new { Username = username, Password = password });
            response.EnsureSuccessStatusCode();
            using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
            // GetProperty throws if the response JSON has no token property, and
            // EnsureSuccessStatusCode has already thrown on a non-success status.
            return json.RootElement.GetProperty("token").GetString();
        }

        /// <summary>
        /// Logs in again on every call and returns a new client carrying the new token.
        /// </summary>
        public async Task<HttpClient> LoggedIn() => Client(await Login());

        private void Scan(ConnectionData connectionData, TestConnectionProps props)
        {
            var log = new ScanLog();
            var settings = new ScanSettings();
            var userManager = new UserManager();
            var tagSettings = new TestTagSettings { UserManager = userManager };
            var factory = new IMAudioFileFactory(tagSettings, new CustomFieldMapper(), null);

            using var connection = new Connection(connectionData, props, log, true);
            var users = new List<TagUser>();
            // Reads the users over the same connection the scan will use; DefaultUser equal to 1
            // marks the default user.
            using (var reader = new Helium.Dal.Core.Repositories.Base.RepositoryBase(connection, log, new TestLogging(), props, null)
                       .ExecuteReader("SELECT User_ID, UserName, VisualName, DefaultUser FROM tblUser", connection, null))
            {
                while (reader.Read())
                    users.Add(new TagUser { UserId = reader.GetInt32(0), UserName = reader.GetString(1), VisualName = reader.GetString(2), IsDefault = reader.GetInt32(3) == 1 });
            }
            // The user manager must be populated before the scan objects are built, because
            // ScanUser takes its id from GetDefaultUser and the tag settings hold the same
            // manager.
            userManager.Populate(users);

            // Two tracks go to Album One and one to Album Two, with matching artist, genre and
            // year tags on each file.
            Mp3(factory, "Artist A/Album One/01.mp3", "First", "Artist A", "Album One", "Rock", 2001, 1);
            Mp3(factory, "Artist A/Album One/02.mp3", "Second", "Artist A", "Album One", "Rock", 2001, 2);
            Mp3(factory, "Artist B/Album Two/01.mp3", "Third", "Artist B", "Album Two", "Jazz", 1999, 1);
            // folder.jpg is placed only in Album One's folder, which is why only the first album
            // has a cover picture.
            using (var image = new Image<Rgba32>(64, 64, new Rgba32(200, 30, 30)))
            {
                image.SaveAsJpeg(Path.Combine(MusicFolder, "Artist A", "Album One", "folder.jpg"));
            }

            IConnection scanConnection = connection;
            var extendedLogging = new TestLogging();
            var scanHelpers = new DatabaseHelpers(connectionData);
            var currentUser = new ScanUser { UserId = userManager.GetDefaultUser().UserId };
            var artistDatabaseHelpers = new ArtistDatabaseHelpers(scanHelpers);
            var updateDatabase = new UpdateDatabaseRepository(scanConnection, log, scanHelpers,
                new GenreRepository(scanConnection, log, extendedLogging), new LabelRepository(scanConnection, log, scanHelpers, extendedLogging), extendedLogging);
            var pictureCacheHelper = new PictureCacheHelper(settings, null, log);
            var artistUpdater = new ArtistUpdaterRepository(scanConnection, log, pictureCacheHelper, artistDatabaseHelpers, userManager, settings, currentUser, scanHelpers, extendedLogging);
            var albumSummary = new AlbumSummaryUpdaterRepository(scanConnection, scanHelpers, currentUser, settings, log, extendedLogging);
            // Every repository shares scanConnection, log and the helpers built on connectionData,
            // so all writes made by the scan go to the same database file.
            var add = new AddToDatabaseRepository(scanConnection, log, extendedLogging, scanHelpers, artistDatabaseHelpers, updateDatabase,
                artistUpdater, albumSummary, factory, tagSettings, settings, userManager, new PictureManager(settings, null, log));

            var scan = new RecursiveScan();
            // Audio and picture files are collected separately from the same music folder and
            // handed to the add step together.
            var files = scan.RecursiveScanPath(MusicFolder, Helium.Abstractions.Constants.FileFilterConstants.AllAudioFilesFilterList);
            var pictures = scan.RecursiveScanPath(MusicFolder, Helium.Abstractions.Constants.FileFilterConstants.AllPictureFilesFilterList);
            // A constructor cannot await, so the task is waited on synchronously; GetResult
            // rethrows a failure without wrapping it in an AggregateException.
            add.AddFilesToDatabase(new[] { MusicFolder }, files, pictures, -1).GetAwaiter().GetResult();
            // Errors that the scan only logs would otherwise pass silently, so they are all joined
            // into one exception and construction fails.
            if (log.Errors.Count > 0)
            {
                throw new InvalidOperationException(string.Join(Environment.NewLine, log.Errors));
            }
        }

        private void Mp3(IMAudioFileFactory factory, string relativePath, string title, string artist, string album, string genre, int year, int track) =>
            TaggedMp3.Write(factory, Path.Combine(MusicFolder, relativePath), title, artist, album, genre, year, track);

        /// <summary>
        /// Stops the host first and then clears the pool, so no open connection holds the database
        /// file when the folder is deleted.
        /// </summary>
        public void Dispose()
        {
            Factory.Dispose();
            Connection.ClearConnectionPool();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Keeps only error messages, with the exception text appended when there is one; Trace
        /// through Warning are discarded.
        /// </summary>
        private sealed class ScanLog : IImLog
        {
            public List<string> Errors { get; } = new List<string>();
            public void Trace(string message) { }
            public void Debug(string message) { }
            public void Info(string message) { }
            public void Warning(string message) { }
            public void Error(string message) => Errors.Add(message);
            public void Error(string message, Exception exception, bool report = false) => Errors.Add(message + " " + exception);
            public void Error(string message, Exception exception, Dictionary<string, string> props) => Errors.Add(message + " " + exception);
        }

        /// <summary>
        /// Holds the default user's id that the scan repositories receive as the current user.
        /// </summary>
        private sealed class ScanUser : ICurrentUser
        {
            public int UserId { get; set; }
        }

        /// <summary>
        /// Settings used by the scan; most values are left at their defaults.
        /// </summary>
        private sealed class ScanSettings : IGeneralSettings
        {
            public string VariousArtists { get; set; } = "Various Artists";
            public string AlbumImageFolder { get; set; } = string.Empty;
            public string ArtistImageFolder { get; set; } = string.Empty;
            /// <summary>
            /// Unlike the other paths, the image cache folder is the system temp path, which
            /// Dispose does not delete.
            /// </summary>
            public string ImageCacheFolder { get; set; } = Path.GetTempPath();
            public int ThumbnailCacheWidth { get; set; } = 256;
            public int ThumbnailCacheHeightAlbums { get; set; } = 256;
            public int ThumbnailCacheHeightArtists { get; set; } = 256;
            public int ThumbnailCacheHeightLabels { get; set; } = 256;
            public bool CropThumbnails { get; set; }
            public bool UseSortOrder { get; set; }
            public bool AvoidSortOrderUpdate { get; set; }
            public string StoredArtistSortOrder { get; set; } = string.Empty;
            public bool ExtendedLogging { get; set; }
            public bool ForceCopyAlbumPicturesDuringAdd { get; set; }
            public bool CopyPicturesToAlbumFolder { get; set; }
            public bool UpdateLibraryForceSync { get; set; }
            /// <summary>
            /// The one bool setting switched on by default.
            /// </summary>
            public bool UpdateLibraryRemoveUnavailable { get; set; } = true;
            public bool UpdateLibraryRemoveUnavailableRoots { get; set; }
            public bool UseLightTheme { get; set; }
            public bool DisableTrackTelemetry { get; set; }
        }
    }
}
