using System.Net;
using Microsoft.AspNetCore.SignalR.Client;
using Streamer.Host;

namespace Helium.ApiHost.Tests;

/// <summary>
/// Job: the Streamer service start (062) serves the web app and /hubs/db, and a scan started
/// through the hub fills the library database.
/// </summary>
public class StreamerServiceTests
{
    /// <summary>About one second of silent MPEG-1 Layer III frames (no tag).</summary>
    private static byte[] SilentMp3()
    {
        var frame = new byte[417];
        frame[0] = 0xFF;
        frame[1] = 0xFB;
        frame[2] = 0x90;
        frame[3] = 0x04;
        return Enumerable.Repeat(frame, 39).SelectMany(f => f).ToArray();
    }

    [Fact]
    public async Task Scan_through_the_db_hub_fills_the_library()
    {
        using var library = new LibraryFolder();
        Directory.CreateDirectory(Path.Combine(library.MusicFolder, "Album"));
        File.WriteAllBytes(Path.Combine(library.MusicFolder, "Album", "01 First.mp3"), SilentMp3());
        File.WriteAllBytes(Path.Combine(library.MusicFolder, "Album", "02 Second.mp3"), SilentMp3());

        var service = new StreamerService(library.ConfigFilePath);
        await service.StartAsync(CancellationToken.None);
        try
        {
            var baseUri = new Uri($"http://127.0.0.1:{library.Port}/");
            using var client = new HttpClient { BaseAddress = baseUri };
            Assert.Contains("Helium", await client.GetStringAsync(""));

            var login = await client.PostAsync("api/v2/auth/login",
                new StringContent("{\"username\":\"Default\",\"password\":\"admin\"}", System.Text.Encoding.UTF8, "application/json"));
            login.EnsureSuccessStatusCode();
            string token = System.Text.Json.JsonDocument.Parse(await login.Content.ReadAsStringAsync()).RootElement.GetProperty("token").GetString();

            await using var connection = new HubConnectionBuilder()
                .WithUrl(new Uri(baseUri, "hubs/db"), options => options.AccessTokenProvider = () => Task.FromResult(token))
                .Build();
            var dbInfoChanged = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            connection.On<object>("DbInfoChanged", _ => dbInfoChanged.TrySetResult(true));
            await connection.StartAsync();

            await connection.InvokeAsync("AddOrUpdate", library.MusicFolder);
            Assert.True(await dbInfoChanged.Task.WaitAsync(TimeSpan.FromSeconds(60)));

            Assert.Equal(2, CountTracks(library.DatabasePath));
        }
        finally
        {
            await service.StopAsync(CancellationToken.None);
        }
    }

    private static long CountTracks(string databasePath)
    {
        using var connection = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={databasePath};Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT COUNT(*) FROM tblDetail";
        return (long)command.ExecuteScalar();
    }
}
