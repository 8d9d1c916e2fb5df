/*
 * Starts an API host from a config file, then connects to its SignalR hub at "hubs/remote" with
 * automatic reconnect, and reports the outcome in a message box. Incoming hub messages such as
 * play, seek, volume, queue, favourite, rating and info requests are forwarded to the RPC service,
 * and the Publish methods push player data back through the hub. The Connected flag is set after
 * StartAsync and on Reconnected, and cleared by Stop and Closed. Each Publish method first checks
 * WorkingConnection and swallows InvalidOperationException, HubException and TimeoutException,
 * logging them only when remote-call logging is on. Start must run before Stop, which uses the
 * connection and host that Start creates.
 */
using System.Net.WebSockets;
using System.Text;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models.Api.Hub.Commands;
using Helium.Api.Common;
using Helium.Api.Common.Hubs.Models;
using Helium.Api.Utils;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Services;
using Helium.Business.Interfaces;
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Interfaces;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;

namespace Helium.App.Features.RemoteApi;

public class RemoteApi : IRemoteApi
{
    private IImLog _logger;
    private IRpcService _rpcService;
    private IExtendedLogging _extendedLogging;
    /// <summary>
    /// Stays true during automatic reconnection, because only Stop and the Closed event clear it.
    /// </summary>
    private bool _connected;
    private HubConnection _connection;
    private ApiHost _apiHost;

    public RemoteApi(IImLog logger, IRpcService rpcService, IExtendedLogging extendedLogging)
    {
        _logger = logger;
        _rpcService = rpcService;
        _extendedLogging = extendedLogging;
    }

    private bool Connected
    {
        get
        {
            return _connected;
        }
        set
        {
            _connected = value;
        }
    }
    /// <summary>
    /// Checks both the flag and the live hub state, since the flag stays true while the connection
    /// is Reconnecting, and publishes must be skipped then.
    /// </summary>
    private bool WorkingConnection
    {
        get
        {
            return IsConnected && _connection != null && _connection.State == HubConnectionState.Connected;
        }
    }
    /// <summary>
    /// Remote-call tracing reaches the logger only when LogRemoteCalls is enabled, so the catch
    /// blocks in the Publish methods are silent otherwise.
    /// </summary>
    private void AddToLog(string message)
    {
        if (_extendedLogging.LogRemoteCalls)
        {
            _logger.Info($"[RemoteApi]{message}");
        }
    }

    /// <summary>
    /// Errors from starting the host propagate to the caller. Only connection failures are caught,
    /// in ConnectToRemoteApi, and turned into the failure message.
    /// </summary>
    public async Task Start(string configFilePath, Uri uri)
    {
        _logger.Info($"Starting Remote API using config at {configFilePath} and url {uri}");
        
        await StartRemoteApi(configFilePath);
        var (connected, message) = await ConnectToRemoteApi(uri);
        
        if (connected)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Helium Remote API is running at");
            sb.AppendLine("\n");
            sb.AppendLine($"{uri}");
            MessageBoxWindow.ShowMessage(sb.ToString());
        }
        else
        {
            var sb = new StringBuilder();
            sb.AppendLine("Unable to connect to Helium Remote API");
            sb.AppendLine($"Message: {message}");
            sb.AppendLine("\n");
            sb.AppendLine("Make sure the port selected in Options is opened in your firewall.");
            MessageBoxWindow.ShowMessage(sb.ToString());
        }
    }

    private async Task StartRemoteApi(string configFilePath)
    {
        var args = new ApiHostArgs()
        {
            ApiProduct = ApiProduct.Helium,
            ConfigFilePath = configFilePath,
            CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory,
        };
        
        // The host is kept so Stop can shut it down after the hub connection.
        _apiHost = ApiHost.Create(args);
        await _apiHost.StartAsync();
    }

    public async Task Stop()
    {
        // Clearing the flag first makes publishes issued during shutdown return early instead of
        // invoking on a stopping connection. This throws if Start never ran, since _connection and
        // _apiHost are then null.
        Connected = false;
        await _connection.StopAsync();
        await _apiHost.StopAsync();
    }

    public bool IsConnected => Connected;
    public async Task PublishPlayerPosition(double position)
    {
        if (!WorkingConnection) return;
        try
        {
            await _connection.InvokeAsync("PublishPlayerPosition", position);
        }
        catch (Exception e) when (e is InvalidOperationException or HubException or TimeoutException)
        {
            AddToLog($"PublishPlayerPosition: connection error: {e.Message}");
        }

    }


    private async Task<(bool, string)> ConnectToRemoteApi(Uri uri)
    {
        try
        {
            var hubUri = new Uri(uri, "hubs/remote");

            // Reconnect attempts wait these intervals in turn. After the fifth failed attempt the
            // client stops retrying and raises Closed.
            var delays = new List<TimeSpan>
            {
                TimeSpan.FromMilliseconds(500),     // 0.5s
                TimeSpan.FromMilliseconds(1000),    // 1s
                TimeSpan.FromMilliseconds(3000),    // 3s
                TimeSpan.FromMilliseconds(10000),   // 10s
                TimeSpan.FromMilliseconds(60000),   // 60s
            };

            _connection = new HubConnectionBuilder()
                .WithUrl(hubUri)
                .WithAutomaticReconnect(delays.ToArray())
                .Build();

            // Handlers are attached before StartAsync so that no state change goes unobserved.
            _connection.Closed += ConnectionOnClosed;
            _connection.Reconnected += ConnectionOnReconnected;
            _connection.Reconnecting += ConnectionOnReconnecting;


            // Each registration maps a hub method name to an RPC service call, so the names must
            // match exactly what the server sends.
            _connection.On("Play", () => _rpcService.Play());
            _connection.On("Pause", () => _rpcService.Pause());
            _connection.On("Stop", () => _rpcService.Stop());
            _connection.On("Next", () => _rpcService.Next());
            _connection.On("Previous", () => _rpcService.Previous());
            _connection.On<double>("SetPlayerPosition", (double position) =>
            {
                AddToLog("SetPlayerPosition");
                _rpcService.SetPlayerPosition(position);
            });
            // Volume arrives as a byte, which limits it to 0 through 255.
            _connection.On<byte>("SetPlayerVolume", (byte volume) =>
            {
                AddToLog("SetPlayerVolume");
                _rpcService.SetPlayerVolume(volume);
            });
            _connection.On<PlayItemCommand>("PlayItem", (PlayItemCommand cmd) => _rpcService.PlayItem(cmd));
            _connection.On<QueueItemCommand>("QueueItem", (QueueItemCommand cmd) => _rpcService.QueueItem(cmd));
            _connection.On("ClearPlayQueue", () => _rpcService.ClearPlayQueue());
            _connection.On<int>("PlayTrackAtQueueIndex", (int id) => _rpcService.PlayTrackAtQueueIndex(id));
            _connection.On<UpdateFavouriteCommand>("UpdateFavourite", (UpdateFavouriteCommand cmd) =>
            {
                // Only track favourites are acted on, and other item types are dropped without a
                // log entry.
                if (cmd.Type == FavouriteItemType.Track)
                {
                    _rpcService.UpdateFavouriteTrack(cmd.Id, cmd.IsFavourite);
                }
            });
            _connection.On<UpdateTrackRatingCommand>("UpdateTrackRating", (UpdateTrackRatingCommand cmd) =>
            {
                _rpcService.UpdateTrackRating(cmd.Id, cmd.Rating);
            });
            // The reply goes out over the same connection. A cancelled invoke is discarded so the
            // handler does not fault.
            _connection.On("RequestPlayerInfo", async () =>
            {
                AddToLog("RequestPlayerInfo");
                try
                {
                    await PublishPlayerState();
                }
                catch (TaskCanceledException)
                {
                    // Just ignore, don't worry about published data
                }
            });
            _connection.On("RequestNowPlayingInfo", async () =>
            {
                AddToLog("RequestNowPlayingInfo");
                try
                {
                    await PublishNowPlayingInfo();
                }
                catch (TaskCanceledException)
                {
                    // Just ignore, don't worry about published data
                }
            });
            _connection.On("RequestPlayQueue", async () =>
            {
                AddToLog("RequestPlayQueue");
                // No TaskCanceledException catch here, unlike the two handlers above.
                await PublishPlayQueue();
            });
            _connection.On("RequestPlayerVolume", async () =>
            {
                AddToLog("RequestPlayerVolume");
                await PublishPlayerVolume(_rpcService.GetPlayerVolume());
            });

            _logger.Warning("Attempting to start webservice");
            await _connection.StartAsync();
            // Set only after StartAsync succeeds, so the Publish methods stay idle until the hub
            // is live.
            Connected = true;
            _logger.Warning("Started webservice");
            // Any failure from here on lands in the catch below, so Start reports failure although
            // the hub is started and Connected is already true.
            var user = ServiceLocator.Instance.Resolve<IUserManager>().GetUserById(HeliumGlobal.Instance.ActiveUserId);
            var activeUser = new HeliumActiveUser()
            {
                UserId = user.UserId,
                Username = user.UserName,
            };
            // Serialised only for the log line, while the hub receives the object itself.
            var json = System.Text.Json.JsonSerializer.Serialize(activeUser);
            AddToLog("PublishActiveUser " + json);
            await _connection.InvokeAsync("PublishActiveUser", activeUser);
        }
        catch (Exception e)
        {
            _logger.Warning($"Unable to connect to Remote Api at: {uri}. Error: {e.Message}");
            return (false, e.Message);
        }

        // Start uses the message only on failure, so success carries an empty one.
        return (true, string.Empty);
    }
    public async Task PublishNowPlayingInfo()
    {
        if (!WorkingConnection) return;
        try
        {
            var info = await _rpcService.GetNowPlayingInfo();
            await _connection.InvokeAsync("PublishNowPlayingInfo", info);
        }
        catch (Exception e) when (e is InvalidOperationException or HubException or TimeoutException)
        {
            AddToLog($"PublishNowPlayingInfo: connection lost before invoke: {e.Message}");
        }

    }

    public async Task PublishPlayerState()
    {
        if (!WorkingConnection) return;

        try
        {
            // GetState is synchronous, unlike GetNowPlayingInfo, and its ToString output appears
            // in the log.
            var info = _rpcService.GetState();
            AddToLog($"PublishPlayerInfo: {info}");
            await _connection.InvokeAsync("PublishPlayerInfo", info);      
        }
        catch (Exception e) when (e is InvalidOperationException or HubException or TimeoutException)
        {
            AddToLog($"PublishPlayerState: connection error: {e.Message}");
        }
    }

    public async Task PublishPlayQueue()
    {
        if (!WorkingConnection) return;
        try
        {
            AddToLog("PublishPlayQueue");
            // Now-playing info is fetched before the queue is sent and published after it, so
            // clients receive the queue first and then the current item.
            var info = await _rpcService.GetNowPlayingInfo();
            await _connection.InvokeAsync("PublishPlayQueue", _rpcService.GetPlayQueue());
            await _connection.InvokeAsync("PublishNowPlayingInfo", info);
        }
        catch (Exception e) when (e is InvalidOperationException or HubException or TimeoutException)
        {
            AddToLog($"PublishPlayQueue: connection lost before invoke: {e.Message}");
        }

    }
    public async Task PublishTrackChanged(int trackId)
    {
        if (!WorkingConnection) return;

        try
        {
            AddToLog("PublishTrackChanged");
            await _connection.InvokeAsync("PublishTrackChanged", trackId);
        }
        catch (Exception e) when (e is InvalidOperationException or HubException or TimeoutException)
        {
            AddToLog($"PublishTrackChanged: connection error: {e.Message}");
        }
    }

    public async Task PublishAlbumChanged(int albumId)
    {
        if (!WorkingConnection) return;

        try
        {
            AddToLog("PublishAlbumChanged");
            await _connection.InvokeAsync("PublishAlbumChanged", albumId);
        }
        catch (Exception e) when (e is InvalidOperationException or HubException or TimeoutException)
        {
            AddToLog($"PublishAlbumChanged: connection error: {e.Message}");
        }
    }
    public async Task PublishPlayerVolume(byte volume)
    {
        if (!WorkingConnection) return;

        try
        {
            AddToLog("PublishPlayerVolume");
            await _connection.InvokeAsync("PublishPlayerVolume", volume);
        }
        catch (Exception e) when (e is InvalidOperationException or HubException or TimeoutException)
        {
            AddToLog($"PublishPlayerVolume: connection error: {e.Message}");
        }
    }

    /// <summary>
    /// Leaves Connected true, while WorkingConnection still blocks publishes because the state is
    /// not Connected.
    /// </summary>
    private Task ConnectionOnReconnecting(Exception? arg)
    {
        AddToLog($"ConnectionOnReconnecting: {arg}");
        return Task.CompletedTask;
    }

    private Task ConnectionOnReconnected(string? arg)
    {
        // Sets the flag again after a successful automatic reconnect. The argument is the new
        // connection id.
        Connected = true;
        AddToLog($"ConnectionOnReconnected: {arg}");
        return Task.CompletedTask;
    }

    private Task ConnectionOnClosed(Exception? arg)
    {
        // Raised after Stop, after a server close, or once the reconnect delays run out. The
        // argument can be null, hence the null-conditional access.
        Connected = false;
        AddToLog($"ConnectionOnClosed: {arg?.Message}");
        return Task.CompletedTask;
    }
}
