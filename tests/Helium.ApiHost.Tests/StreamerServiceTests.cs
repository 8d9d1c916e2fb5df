/*
 * Runs a whole StreamerService, not the shared fixture host, on its own LibraryFolder. It writes
 * two tagged MP3s into the music folder, starts the service from the folder's config, checks the
 * web root, logs in, then drives two scans of the music folder through the /hubs/db SignalR hub.
 * Progress arrives as ProgressChanged messages after the hub call returns, so a semaphore released
 * on each finished message paces the scans. Afterwards the test counts rows in the database file
 * directly and reads albums, tracks and a stream over HTTP; the finally block stops the service
 * whatever the outcome.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using Helium.Tests.Shared;
using Microsoft.AspNetCore.SignalR.Client;
using Streamer.Host;
using ZalreLia.Factories;
using ZalreLia.Helpers;
using ZalreLia.Mocks;

namespace Helium.ApiHost.Tests;

/// <summary>
/// Job: the Streamer service start (062) serves the web app and /hubs/db; a scan started through the
/// hub (and a rescan) fills the library database, after which the service lists the scanned albums
/// and streams a track.
/// </summary>
public class StreamerServiceTests
{
    [Fact]
    public async Task Scans_through_the_db_hub_fill_the_library_whose_albums_are_listed_and_tracks_streamed()
    {
        // Its own library, so the scan sees only the two files written here; disposal deletes it
        // after the service has stopped.
        using var library = new LibraryFolder();
        var factory = new IMAudioFileFactory(new TestTagSettings { UserManager = new UserManager() }, new CustomFieldMapper(), null);
        string first = Path.Combine(library.MusicFolder, "Artist A", "Album One", "01 First.mp3");
        // Two files, two artists, two albums: the checks below expect one track per album and two
        // tracks in all.
        TaggedMp3.Write(factory, first, "First", "Artist A", "Album One", "Rock", 2001, 1);
        TaggedMp3.Write(factory, Path.Combine(library.MusicFolder, "Artist B", "Album Two", "01 Second.mp3"), "Second", "Artist B", "Album Two", "Jazz", 1999, 1);

        var service = new StreamerService(library.ConfigFilePath);
        await service.StartAsync(CancellationToken.None);
        try
        {
            var baseUri = new Uri($"http://127.0.0.1:{library.Port}/");
            using var client = new HttpClient { BaseAddress = baseUri };
            // The web root serves the index.html that LibraryFolder wrote, which contains this
            // text.
            Assert.Contains("Helium", await client.GetStringAsync(""));

            var login = await client.PostAsync("api/v2/auth/login",
                new StringContent("{\"username\":\"Default\",\"password\":\"admin\"}", System.Text.Encoding.UTF8, "application/json"));
            login.EnsureSuccessStatusCode();
            string token = JsonDocument.Parse(await login.Content.ReadAsStringAsync()).RootElement.GetProperty("token").GetString();
            // Set as a default header, so every later request on this client carries the token.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            await using var connection = new HubConnectionBuilder()
                .WithUrl(new Uri(baseUri, "hubs/db"), options => options.AccessTokenProvider = () => Task.FromResult(token))
                .Build();
            // Starts at zero; each finished progress message adds one and each WaitAsync takes
            // one, so the second scan can't pass on the first scan's finish.
            var finished = new SemaphoreSlim(0);
            connection.On<JsonElement>("ProgressChanged", progress =>
            {
                if (progress.GetProperty("finished").GetBoolean())
                    finished.Release();
            });
            await connection.StartAsync();

            // The progress of a scan reaches the client after the hub call has returned; a rescan
            // runs the same way.
            for (int scan = 0; scan < 2; scan++)
            {
                // The second pass rescans the same folder; after both, tblDetail must still hold
                // exactly two rows, so a rescan must not add the files again.
                await connection.InvokeAsync("AddOrUpdate", library.MusicFolder);
                // WaitAsync returns false after 60 seconds without a finished message, which fails
                // the test.
                Assert.True(await finished.WaitAsync(TimeSpan.FromSeconds(60)));
            }

            Assert.Equal(2, CountTracks(library.DatabasePath));

            var albums = JsonDocument.Parse(await client.GetStringAsync("api/v5/albums")).RootElement.GetProperty("albums");
            Assert.Equal(new[] { "Album One", "Album Two" }, albums.EnumerateArray().Select(a => a.GetProperty("name").GetString()).Order());

            var tracks = JsonDocument.Parse(await client.GetStringAsync("api/v4/tracks")).RootElement.GetProperty("tracks");
            // Single throws unless exactly one track is named First; its id builds the stream
            // route.
            int track = tracks.EnumerateArray().Single(t => t.GetProperty("name").GetString() == "First").GetProperty("id").GetInt32();
            // The streamed bytes must equal the file on disk, so the track is served unchanged.
            Assert.Equal(await File.ReadAllBytesAsync(first), await client.GetByteArrayAsync("api/v4/stream/" + track));
        }
        finally
        {
            await service.StopAsync(CancellationToken.None);
        }
    }

    /// <summary>
    /// Opens a pooling-off connection, so the file isn't kept open after the count.
    /// </summary>
    private static long CountTracks(string databasePath)
    {
        using var connection = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={databasePath};Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT COUNT(*) FROM tblDetail";
        return (long)command.ExecuteScalar();
    }
}
