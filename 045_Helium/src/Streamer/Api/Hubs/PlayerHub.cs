/*
 * Runs a SignalR hub that relays player control between connected clients. Each callable method
 * logs, then invokes the same-named IRemoteHub method with the same arguments on Clients.All,
 * including the caller. The method names pair requests (Get...) with replies (Got...), and replies
 * are rebroadcast the same way. Connection ids are tracked in the shared UserHandler.ConnectedIds,
 * under a lock on that collection. GotActiveUser is the one method that broadcasts nothing: it
 * stores the user in static ApiGlobals fields.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Helium.Api.Models;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Dal.Core;
using Helium.Api.Common.Hubs;
using Helium.Api.Utils;

namespace Streamer.Api.Hubs {
    /// <summary>
    /// To use PlayerHub implement 'IRemoteHub' in client
    /// </summary>
    public class PlayerHub : Hub<IRemoteHub> {
        /// <summary>
        /// Read only for the ExtendedLogging switch.
        /// </summary>
        private readonly IStreamerConfiguration _config;

        public PlayerHub(IStreamerConfiguration config) {
            _config = config;
        }
        /// <summary>
        /// Writes to the console only when ExtendedLogging is on. The message is appended straight
        /// after the fixed prefix, with no separator.
        /// </summary>
        private void AddToLog(string message) {
            if (_config.ExtendedLogging) {
                System.Console.WriteLine("[S5][PlayerHub]" + message);
            }
        }

        public override Task OnConnectedAsync() {
            AddToLog("OnConnectedAsync");
            // Hub instances are created per call and connections arrive concurrently, so every
            // access to the shared id collection takes a lock on that same object. The listing
            // loop stays inside the lock so no add or remove can change the collection
            // mid-enumeration.
            lock (UserHandler.ConnectedIds) {
                UserHandler.ConnectedIds.Add(Context.ConnectionId);
                // The loop runs even when extended logging is off, because the logging switch is
                // checked inside AddToLog.
                foreach (var id in UserHandler.ConnectedIds) {
                    AddToLog("user: " + id);
                }
            }
            // The base call runs only after the id is recorded.
            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception) {
            // SignalR passes null when the connection closed without error.
            if (exception == null) {
                AddToLog("OnDisconnectedAsync: no exception");
            } else {
                AddToLog($"OnDisconnectedAsync: {exception.Message}\nST:{exception.StackTrace}");
            }
            // The id is removed whether or not the disconnect carried an exception, using the same
            // lock as the add.
            lock (UserHandler.ConnectedIds) {
                UserHandler.ConnectedIds.Remove(Context.ConnectionId);
            }
            return base.OnDisconnectedAsync(exception);
        }

        public async Task Play() {
            AddToLog("Play");
           // Broadcasts to every connection, so the caller gets the Play call as well.
           await Clients.All.Play();
        }

        public async Task Pause() {
            AddToLog("Pause");
            await Clients.All.Pause();
        }

        public async Task Stop() {
            AddToLog("Stop");
            await Clients.All.Stop();
        }

        public async Task Next() {
            AddToLog("Next");
            await Clients.All.Next();
        }

        public async Task PlayAlbum(int albumId) {
            AddToLog($"PlayAlbum: {albumId}");
            await Clients.All.PlayAlbum(albumId);
        }

        public async Task QueueAlbumNext(int albumId) {
            AddToLog($"QueueAlbumNext: {albumId}");
            await Clients.All.QueueAlbumNext(albumId);
        }

        public async Task QueueAlbumLast(int albumId) {
            AddToLog($"QueueAlbumLast: {albumId}");
            await Clients.All.QueueAlbumLast(albumId);
        }

        public async Task Previous() {
            AddToLog("Previous");
            await Clients.All.Previous();
        }

        /// <summary>
        /// Returns nothing to the caller. Any answer must come back as a separate client-to-hub
        /// call.
        /// </summary>
        public async Task GetVolume() {
            AddToLog("GetVolume");
            await Clients.All.GetVolume();
        }

        public async Task GetPosition() {
            AddToLog("GetPosition");
            await Clients.All.GetPosition();
        }

        /// <summary>
        /// The request half of a pair: a client's answer comes back through GotPlayerState, which
        /// rebroadcasts it to everyone.
        /// </summary>
        public async Task GetPlayerState() {
            AddToLog("GetPlayerState");
            await Clients.All.GetPlayerState();
        }

        /// <summary>
        /// The position is forwarded unchanged, with no range check.
        /// </summary>
        public async Task SetPosition(double position) {
            AddToLog($"SetPosition: {position}");
            await Clients.All.SetPosition(position);
        }

        /// <summary>
        /// The volume, like the position above, is relayed with no bounds applied here.
        /// </summary>
        public async Task SetVolume(double volume) {
            AddToLog($"SetVolume: {volume}");
            await Clients.All.SetVolume(volume);
        }

        public async Task GetNowPlayingInfo() {
            AddToLog("GetNowPlayingInfo");
            await Clients.All.GetNowPlayingInfo();
        }

        public async Task GetActiveUserId() {
            AddToLog("GetActiveUserId");
            await Clients.All.GetActiveUserId();
        }

        public async Task PlayTrack(int id) {
            AddToLog($"PlayTrack: {id}");
            await Clients.All.PlayTrack(id);
        }

        public async Task QueueTrackNext(int id) {
            AddToLog($"QueueTrackNext: {id}");
            await Clients.All.QueueTrackNext(id);
        }

        public async Task QueueTrackLast(int id) {
            AddToLog($"QueueTrackLast: {id}");
            await Clients.All.QueueTrackLast(id);
        }

        public async Task PlayPlaylist(int id) {
            AddToLog($"PlayPlaylist: {id}");
            await Clients.All.PlayPlaylist(id);
        }

        public async Task QueuePlaylistNext(int id) {
            AddToLog($"QueuePlaylistNext: {id}");
            await Clients.All.QueuePlaylistNext(id);
        }

        public async Task QueuePlaylistLast(int id) {
            AddToLog($"QueuePlaylistLast: {id}");
            await Clients.All.QueuePlaylistLast(id);
        }

        public async Task ClearPlayQueue() {
            AddToLog($"ClearPlayQueue");
            await Clients.All.ClearPlayQueue();
        }

        public async Task GetPlayQueue() {
            AddToLog($"GetPlayQueue");
            await Clients.All.GetPlayQueue();
        }

        public async Task GetPlayQueueHash() {
            AddToLog($"GetPlayQueueHash");
            await Clients.All.GetPlayQueueHash();
        }

        /// <summary>
        /// The queue index is passed through as given; whether it is in range is not checked.
        /// </summary>
        public async Task PlayTrackAtQueueIndex(int index) {
            AddToLog($"PlayTrackAtQueueIndex: {index}");
            await Clients.All.PlayTrackAtQueueIndex(index);
        }

        /// <summary>
        /// The handshake value is relayed but left out of the log message.
        /// </summary>
        public async Task GotHandshake(int handshake) {
            AddToLog("GotHandshake");
            await Clients.All.GotHandshake(handshake);
        }

        /// <summary>
        /// The state is written into the log through its string conversion.
        /// </summary>
        public async Task GotPlayerState(PlayerState state) {
            AddToLog($"GotPlayerState: {state}");
            await Clients.All.GotPlayerState(state);
        }

        public async Task GotNowPlayingInfo(NowPlayingInfo info) {
            AddToLog("GotNowPlayingInfo");
            await Clients.All.GotNowPlayingInfo(info);
        }

        public async Task GotActiveUserId(int userId) {
            AddToLog($"GotActiveUserId: {userId}");
            await Clients.All.GotActiveUserId(userId);
        }

        /// <summary>
        /// The queue arrives as a JSON string and is relayed without being parsed.
        /// </summary>
        public async Task GotPlayQueue(string json) {
            AddToLog("GotPlayQueue");
            await Clients.All.GotPlayQueue(json);
        }

        public async Task GotPlayQueueHash(string json) {
            AddToLog("GotPlayQueueHash");
            await Clients.All.GotPlayQueueHash(json);
        }

        /// <summary>
        /// Deserialises the user and stores its id and name in static ApiGlobals fields shared by
        /// the whole process; nothing is sent to clients. If json is the literal null, container is
        /// null, reading UserId throws, and the globals keep their previous values.
        /// </summary>
        public async Task GotActiveUser(string json) {
            var container = JsonConvert.DeserializeObject<UserContainer>(json);
            ApiGlobals.RemoteUserId = container.UserId;
            ApiGlobals.RemoteUserName = container.Username;
            AddToLog($"GotActiveUser: {container.UserId},{container.Username}");
        }
    }
}
