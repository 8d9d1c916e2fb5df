/*
 * Relays remote-control messages between SignalR clients. Every hub method rebroadcasts its
 * arguments to all connected clients, the sender included. Command and query methods such as Play
 * or GetPlayQueue go out to every client, and a player answers through the matching Got* method,
 * which is broadcast in turn. Connection ids and the active remote user live in static state
 * (UserHandler, ApiGlobals) because SignalR creates a new hub instance per invocation.
 */
using AutoMapper;
using Helium.Api.Models;
using Helium.Dal.Core;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Streamer.Models.Entities;
using Streamer.Models.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Streamer.Api.Hubs
{
    /// <summary>
    /// Hub&lt;IRemoteHub&gt; makes Clients.All strongly typed, so each broadcast calls the
    /// IRemoteHub method of the same name on the clients.
    /// </summary>
    public class PlayerHub : Hub<IRemoteHub>
    {
        public override Task OnConnectedAsync()
        {
            // Connection ids are kept in a static collection because the hub instance does not
            // outlive this call. Disconnect removes the same id.
            UserHandler.ConnectedIds.Add(Context.ConnectionId);

            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            UserHandler.ConnectedIds.Remove(Context.ConnectionId);

            return base.OnDisconnectedAsync(exception);
        }

        /// <summary>
        /// Play, Pause, Stop, Next and Previous carry no data. They are forwarded to every client,
        /// and each client decides whether to act on them.
        /// </summary>
        public async Task Play()
        {
            await Clients.All.Play();
        }

        public async Task Pause()
        {
            await Clients.All.Pause();
        }

        public async Task Stop()
        {
            await Clients.All.Stop();
        }

        public async Task Next()
        {
            await Clients.All.Next();
        }

        public async Task PlayAlbum(int albumId)
        {
            await Clients.All.PlayAlbum(albumId);
        }


        public async Task QueueAlbumNext(int albumId)
        {
            await Clients.All.QueueAlbumNext(albumId);
        }

        public async Task QueueAlbumLast(int albumId)
        {
            await Clients.All.QueueAlbumLast(albumId);
        }

        public async Task Previous()
        {
            await Clients.All.Previous();
        }

        /// <summary>
        /// The Get* methods return nothing themselves. They broadcast a request, and the answer
        /// arrives later when a client calls the matching Got* method.
        /// </summary>
        public async Task GetVolume()
        {
            await Clients.All.GetVolume();
        }

        public async Task GetPosition()
        {
            await Clients.All.GetPosition();
        }

        public async Task GetPlayerState()
        {
            await Clients.All.GetPlayerState();
        }

        /// <summary>
        /// Position and volume are forwarded as raw doubles. Their range and units are left to the
        /// receiving clients.
        /// </summary>
        public async Task SetPosition(double position)
        {
            await Clients.All.SetPosition(position);
        }

        public async Task SetVolume(double volume)
        {
            await Clients.All.SetVolume(volume);
        }

        public async Task GetNowPlayingInfo()
        {
            await Clients.All.GetNowPlayingInfo();
        }

        public async Task GetActiveUserId()
        {
            LogLine("GetActiveUserId");
            await Clients.All.GetActiveUserId();
        }

        public async Task PlayTrack(int id)
        {
            await Clients.All.PlayTrack(id);
        }

        public async Task QueueTrackNext(int id)
        {
            await Clients.All.QueueTrackNext(id);
        }

        public async Task QueueTrackLast(int id)
        {
            await Clients.All.QueueTrackLast(id);
        }

        public async Task PlayPlaylist(int id)
        {
            await Clients.All.PlayPlaylist(id);
        }

        public async Task QueuePlaylistNext(int id)
        {
            await Clients.All.QueuePlaylistNext(id);
        }

        public async Task QueuePlaylistLast(int id)
        {
            await Clients.All.QueuePlaylistLast(id);
        }

        public async Task ClearPlayQueue()
        {
            await Clients.All.ClearPlayQueue();
        }

        public async Task GetPlayQueue()
        {
            await Clients.All.GetPlayQueue();
        }

        public async Task GetPlayQueueHash()
        {
            await Clients.All.GetPlayQueueHash();
        }

        /// <summary>
        /// The index is forwarded as given. Its bounds are checked, if at all, by the client that
        /// owns the queue.
        /// </summary>
        public async Task PlayTrackAtQueueIndex(int index)
        {
            await Clients.All.PlayTrackAtQueueIndex(index);
        }

        /// <summary>
        /// The Got* methods are the reply side. Each one rebroadcasts a client's answer so every
        /// connected controller receives it.
        /// </summary>
        public async Task GotHandshake(int handshake)
        {
            await Clients.All.GotHandshake(handshake);
        }

        public async Task GotPlayerState(PlayerState state)
        {
            await Clients.All.GotPlayerState(state);
        }

        public async Task GotNowPlayingInfo(NowPlayingInfo info)
        {
            await Clients.All.GotNowPlayingInfo(info);
        }

        public async Task GotActiveUserId(int userId)
        {
            LogLine($"GotActiveUserId: {userId}");
            await Clients.All.GotActiveUserId(userId);
        }

        /// <summary>
        /// Play queue data and its hash travel as JSON strings and are relayed without being
        /// parsed.
        /// </summary>
        public async Task GotPlayQueue(string json)
        {
            await Clients.All.GotPlayQueue(json);
        }

        public async Task GotPlayQueueHash(string json)
        {
            await Clients.All.GotPlayQueueHash(json);
        }

        /// <summary>
        /// Unlike the other methods, this one broadcasts nothing. It deserializes the JSON into a
        /// UserContainer and stores its id and name in static globals, overwriting whatever the
        /// previous caller stored.
        /// </summary>
        public async Task GotActiveUser(string json)
        {
            var c = JsonConvert.DeserializeObject<UserContainer>(json);
            
            ApiGlobals.RemoteUserId = c.UserId;
            ApiGlobals.RemoteUserName = c.Username;
        }

        private void LogLine(string data)
        {
        }
    }
}
