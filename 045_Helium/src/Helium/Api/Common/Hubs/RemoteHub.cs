/*
 * Relays remote-control traffic between SignalR clients: each command a client sends is
 * rebroadcast unchanged to every connected client, so a player client can act on it and
 * controllers can receive the state the player publishes back. The hub holds no state of its own;
 * the only shared state is the active user written into the static ApiGlobals fields, where the
 * last publish wins for the whole process. Logging goes through AddToLog and appears only when
 * extended logging is configured. Clients address methods by their HubMethodName strings, not by
 * the C# names.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models.Api.Hub.Commands;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Abstractions.Models.Api.Hub.Models;

namespace Helium.Api.Common.Hubs;

using Helium.Api.Common.Hubs.Models;

public class RemoteHub : Hub<IRemoteHub>
{
    private readonly IApiConfiguration _config;

    public RemoteHub(IApiConfiguration config)
    {
        _config = config;
    }

    /// <summary>
    /// Callers format their message before this check runs, so the interpolation cost, and any
    /// exception it raises, occurs even when extended logging is off.
    /// </summary>
    private void AddToLog(string message)
    {
        if (_config.ExtendedLogging)
        {
            System.Console.WriteLine($"[Helium.Api] [RemoteHub] {message}");
        }
    }

    public override Task OnConnectedAsync()
    {
        AddToLog("OnConnectedAsync");
        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception? exception)
    {
        // A null exception means the connection closed without error; otherwise the message and
        // stack trace are logged on separate lines.
        if (exception == null) 
            AddToLog("OnDisconnectedAsync: no exception");
        else
            AddToLog($"OnDisconnectedAsync: {exception.Message}\nST:{exception.StackTrace}");
        return base.OnDisconnectedAsync(exception);
    }

    // Client->Server Commands
    [HubMethodName("Play")]
    public async Task Play()
    {
        AddToLog("Play");
        // Clients.All includes the caller, so a client that sends Play also receives the Play
        // command back.
        await Clients.All.Play();
    }

    [HubMethodName("Pause")]
    public async Task Pause()
    {
        AddToLog("Pause");
        await Clients.All.Pause();
    }

    [HubMethodName("Stop")]
    public async Task Stop()
    {
        AddToLog("Stop");
        await Clients.All.Stop();
    }

    [HubMethodName("Next")]
    public async Task Next()
    {
        AddToLog("Next");
        await Clients.All.Next();
    }

    [HubMethodName("Previous")]
    public async Task Previous()
    {
        AddToLog("Previous");
        await Clients.All.Previous();
    }

    [HubMethodName("SetPlayerPosition")]
    public async Task SetPlayerPosition(double position)
    {
        AddToLog($"SetPosition: {position}");
        // The position is passed through unchecked, so any range handling is left to the receiving
        // clients.
        await Clients.All.SetPlayerPosition(position);
    }

    [HubMethodName("SetPlayerVolume")]
    public async Task SetPlayerVolume(byte volume)
    {
        AddToLog($"SetPlayerVolume: {volume}");
        // The byte parameter limits values to 0 through 255; nothing further is checked here.
        await Clients.All.SetPlayerVolume(volume);
    }

    [HubMethodName("QueueItem")]
    public async Task QueueItem(QueueItemCommand cmd)
    {
        AddToLog($"QueueItem: {cmd}");
        await Clients.All.QueueItem(cmd);
    }

    [HubMethodName("PlayItem")]
    public async Task PlayItem(PlayItemCommand cmd)
    {
        AddToLog($"PlayItem: {cmd}");
        await Clients.All.PlayItem(cmd);
    }

    [HubMethodName("ClearPlayQueue")]
    public async Task ClearPlayQueue()
    {
        AddToLog("ClearPlayQueue");
        await Clients.All.ClearPlayQueue();
    }

    [HubMethodName("PlayTrackAtQueueIndex")]
    public async Task PlayTrackAtQueueIndex(int index)
    {
        AddToLog($"PlayTrackAtQueueIndex: {index}");
        // The index is forwarded unchecked, so range handling is left to the clients that receive
        // it.
        await Clients.All.PlayTrackAtQueueIndex(index);
    }

    [HubMethodName("UpdateFavourite")]
    public async Task UpdateFavourite(UpdateFavouriteCommand cmd)
    {
        AddToLog($"SetFavourite: id: {cmd.Id}, isfav: {cmd.IsFavourite}, type: {cmd.Type}");
        await Clients.All.UpdateFavourite(cmd);
    }
    [HubMethodName("UpdateTrackRating")]
    public async Task UpdateTrackRating(UpdateTrackRatingCommand cmd)
    {
        await Clients.All.UpdateTrackRating(cmd);
    }

    [HubMethodName("RequestPlayerInfo")]
    public async Task RequestPlayerInfo()
    {
        // The method returns once the broadcast is sent; no reply is awaited or returned here.
        await Clients.All.RequestPlayerInfo();
    }

    [HubMethodName("RequestNowPlayingInfo")]
    public async Task RequestNowPlayingInfo()
    {
        AddToLog("RequestNowPlayingInfo");
        await Clients.All.RequestNowPlayingInfo();
    }

    [HubMethodName("RequestPlayQueue")]
    public async Task RequestPlayQueue()
    {
        AddToLog("RequestPlayQueue");
        await Clients.All.RequestPlayQueue();
    }

    [HubMethodName("RequestPlayerVolume")]
    public async Task RequestPlayerVolume()
    {
        AddToLog("RequestVolume");
        await Clients.All.RequestPlayerVolume();
    }

    [HubMethodName("PublishActiveUser")]
    public void PublishActiveUser(HeliumActiveUser user)
    {
        // The message is interpolated before AddToLog runs, so a null user throws here even when
        // extended logging is off.
        AddToLog($"[{nameof(PublishActiveUser)}]: {user.UserId},{user.Username}");
        // These statics are shared by all connections: each call overwrites them, nothing is
        // broadcast, and a null Username is stored as is.
        Utils.ApiGlobals.RemoteUserId = user.UserId;
        Utils.ApiGlobals.RemoteUserName = user.Username;
    }

    // Server->Client Commands
    [HubMethodName("PublishPlayerInfo")]
    public async Task PublishPlayerState(PlayerInfo state)
    {
        // Clients invoke this under the name PublishPlayerInfo, so renaming the C# method leaves
        // the wire name unchanged; the state goes to every client's OnPlayerInfoReceived handler.
        await Clients.All.OnPlayerInfoReceived(state);
    }

    [HubMethodName("PublishPlayerPosition")]
    public async Task PublishPlayerPosition(double position)
    {
        await Clients.All.OnPlayerPositionReceived(position);
    }

    [HubMethodName("PublishNowPlayingInfo")]
    public async Task PublishNowPlayingInfo(NowPlayingInfo info)
    {
        await Clients.All.OnNowPlayingInfoReceived(info);
    }

    [HubMethodName("PublishPlayQueue")]
    public async Task PublishPlayQueue(PlayQueue playQueue)
    {
        await Clients.All.OnPlayQueueReceived(playQueue); 
    }

    [HubMethodName("PublishPlayerVolume")]
    public async Task PublishVolume(byte volume)
    {
        // Reached through the name PublishPlayerVolume, not PublishVolume.
        await Clients.All.OnPlayerVolumeReceived(volume);
    }

    [HubMethodName("PublishTrackChanged")]
    public async Task PublishTrackChanged(int trackId)
    {
        // Only the id is relayed, with no check that it refers to anything.
        await Clients.All.OnTrackChanged(trackId);
    }

    [HubMethodName("PublishAlbumChanged")]
    public async Task PublishAlbumChanged(int albumId)
    {
        await Clients.All.OnAlbumChanged(albumId);
    }
}
