namespace Helium.App.Classes.Upnp;

using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Upnp;
using Helium.App.Classes.BassHelpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Upnp.Playback;
using Helium.Upnp.Transport;

/// <summary>
/// The single owner of the cast lifecycle: brings the existing Bass pipeline (via BassPlayer's Network Cast mode), 
/// the in-process LocalMediaServer and the SOAP transport client together exactly once per cast, 
/// and is the only thing allowed to start or stop them while casting. 
/// Manual playback commands (skip / pause-resume / seek) are forwarded to it as a user command; 
/// renderer SOAP events from CurrentPositionPoller are never wired directly to it.
/// </summary>
public sealed class CastToCoordinator : ICastToCoordinator
{
    #region -- events --

    public event System.EventHandler? CastingStateChanged;

    #endregion

    #region -- field --

    private static readonly TimeSpan SeekSettleWindow = TimeSpan.FromSeconds(1.5);
    private static readonly TimeSpan TransportCommandWindow = TimeSpan.FromMilliseconds(400);
    private static readonly TimeSpan VolumeCommandWindow = TimeSpan.FromMilliseconds(150);

    private readonly IBassPlayer _player;
    private readonly ILocalMediaServer _mediaServer;
    private readonly IUpnpTransportController _transport;
    private readonly IAlbumViewBusiness _albumViewBusiness;
    private readonly IImLog _log;
    private readonly CoalescingCommandQueue<HeliumTrack> _transportQueue;
    private readonly CoalescingCommandQueue<int> _volumeQueue;
    private UpnpPlaybackEngine? _activeEngine;
    private Uri? _mediaUri;
    private int? _localVolumeBeforeCast;

    #endregion

    #region -- constructor --

    public CastToCoordinator(
        IBassPlayer player,
        ILocalMediaServer mediaServer,
        IUpnpTransportController transport,
        IAlbumViewBusiness albumViewBusiness,
        IImLog log)
    {
        _player = player;
        _mediaServer = mediaServer;
        _transport = transport;
        _albumViewBusiness = albumViewBusiness;
        _log = log;

        // resolves the engine lazily at drain time: the in-flight command desired when the window
        // elapses, not a SetAVTransportURI+Play captured at enqueue time becomes authoritative.
        _transportQueue = new CoalescingCommandQueue<HeliumTrack>(
            TransportCommandWindow,
            (track, ct) => _activeEngine?.RefreshMetadataAsync(track, ct) ?? Task.CompletedTask,
            failure => _log.Warning($"CastToCoordinator: transport command failed: {failure.GetType().Name}: {failure.Message}"));
        _transportQueue.PendingChanged += (_, _) => CastCommandPendingChanged?.Invoke(this, System.EventArgs.Empty);

        _volumeQueue = new CoalescingCommandQueue<int>(
            VolumeCommandWindow,
            SendVolumeAsync,
            failure => _log.Warning($"CastToCoordinator: remote volume failed: {failure.GetType().Name}: {failure.Message}"));

        _player.PositionSeekedAction += OnLocalSeek;
        _player.SongChangedAction += OnSongChanged;
        _player.PlayStateChangedAction += OnLocalPlayStateChanged;
        _mediaServer.StreamDisconnectedUnexpectedly += OnStreamDisconnectedUnexpectedly;
    }

    #endregion

    #region -- property --

    public bool IsCasting { get; private set; }

    public UpnpDeviceDescriptor? CurrentTarget { get; private set; }

    public bool IsSeekPending { get; private set; }

    public event System.EventHandler? SeekPendingChanged;

    public bool IsCastCommandPending => _transportQueue.IsPending;

    public event System.EventHandler? CastCommandPendingChanged;

    public bool SupportsRemoteVolume => IsCasting && CurrentTarget?.RenderingControlControlUrl is not null;

    #endregion

    #region -- methods --

    public void SetCastVolume(int volume0To255)
    {
        if (!SupportsRemoteVolume)
        {
            return;
        }

        // Player volume range 0..255; values outside are clamped before queueing.
        _volumeQueue.Enqueue(System.Math.Clamp(volume0To255, 0, 255));
    }

    private Task SendVolumeAsync(int volume0To255, CancellationToken ct)
    {
        Uri? controlUrl = CurrentTarget?.RenderingControlControlUrl;
        if (controlUrl is null)
        {
            return Task.CompletedTask;
        }

        // Maps 0..255 onto the RenderingControl 0..100 scale, e.g. 128 * 100 / 255 = 50.2, rounded
        // to 50.
        int renderingControlVolume = System.Math.Clamp((int)System.Math.Round(volume0To255 * 100.0 / 255.0), 0, 100);
        return _transport.SetVolumeAsync(controlUrl, renderingControlVolume, ct);
    }

    private void OnLocalSeek(double positionSeconds)
    {
        if (!IsCasting)
        {
            return;
        }

        // Set for 1.5 s so readers can ignore renderer positions reported while the seek settles;
        // overlapping seeks each clear it after their own delay.
        IsSeekPending = true;
        SeekPendingChanged?.Invoke(this, System.EventArgs.Empty);
        _ = Task.Delay(SeekSettleWindow).ContinueWith(_ =>
        {
            IsSeekPending = false;
            SeekPendingChanged?.Invoke(this, System.EventArgs.Empty);
        });
    }

    private void OnLocalPlayStateChanged(bool isPaused)
    {
        if (!IsCasting)
        {
            return;
        }

        Uri? controlUrl = CurrentTarget?.AvTransportControlUrl;
        if (controlUrl is null)
        {
            return;
        }

        Task action = isPaused ? _transport.PauseAsync(controlUrl) : _transport.PlayAsync(controlUrl);
        // Only faulted tasks are logged; a cancelled or completed command produces no warning.
        _ = action.ContinueWith(t => _log.Warning($"CastToCoordinator: remote {(isPaused ? "pause" : "resume")} failed: {t.Exception?.GetBaseException().Message}"),
            TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
    }

    private void OnSongChanged(HeliumTrack track, bool isNewTrack, bool showNotification)
    {
        if (!IsCasting || track is null)
        {
            return;
        }

        _mediaServer.SetNowPlayingMetadata(track.Title, track.Artist, BuildAlbumArtUri(track.AlbumId)?.ToString());

        // the renderer already requests a fresh source every track on its own, as soon as the
        // Play from the engine's initial SetAVTransportURI goes through; re-issuing it here too,
        // on top of the same stream's already-ongoing track-switch reconnect (the 5s "connection
        // dropped, reconnecting..." heartbeat), raced two concurrent GetReads over the one outgoing
        // audio stream and crashed LocalMediaServer's audio-feed endpoint with an unhandled
        // OperationCanceledException.
        if (!isNewTrack || _mediaServer.LastClientRequestedIcyMetadata)
        {
            return;
        }

        _transportQueue.Enqueue(track);
    }

    /// <summary>
    /// Re-sends the current track through the same queue so it coalesces with any pending track
    /// change.
    /// </summary>
    private void OnStreamDisconnectedUnexpectedly(object? sender, System.EventArgs e)
    {
        if (!IsCasting)
        {
            return;
        }

        HeliumTrack? track = _player.CurrentTrack;
        if (track is null)
        {
            return;
        }

        _log.Warning($"CastToCoordinator: {CurrentTarget?.FriendlyName} dropped the stream unexpectedly; re-issuing SetAVTransportURI/Play to reconnect it.");
        _transportQueue.Enqueue(track);
    }

    public async Task CastToAsync(UpnpDeviceDescriptor device)
    {
        // Casting to a new device first stops the old cast fully, so only one engine and one
        // server run at a time.
        if (IsCasting)
        {
            await StopCastingAsync().ConfigureAwait(false);
        }

        _player.StartNetworkCast();
        _mediaServer.SetAudioFeed(_player.NetworkCastAudioReader);
        _mediaServer.SetStaticRoute("/art", ResolveCurrentAlbumArt, "image/jpeg");

        Uri mediaUri = _mediaServer.Start(".mp3");
        _mediaUri = mediaUri;
        _activeEngine = new UpnpPlaybackEngine(_transport, ResolveAlbumArtRoute);
        _activeEngine.Configure(device.AvTransportControlUrl, mediaUri);

        // IsCasting must be true before SetCastVolume, otherwise SupportsRemoteVolume is false and
        // the initial volume is dropped.
        CurrentTarget = device;
        IsCasting = true;
        SetCastVolume(_player.Volume);
        MuteLocalOutputIfRequested();

        HeliumTrack? track = _player.CurrentTrack;
        if (track is not null)
        {
            _mediaServer.SetNowPlayingMetadata(track.Title, track.Artist, BuildAlbumArtUri(track.AlbumId)?.ToString());
            await _activeEngine.PlayAsync(track).ConfigureAwait(false);
            WarnIfRendererNeverConnects(device);
        }

        CastingStateChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The renderer only opens the audio stream well after SetAVTransportURI+Play have already been accepted;
    /// logs a warning when it still has not requested it 8 seconds later.
    /// The single most common scenario is a missing firewall rule for the (non-admin-reserved)
    /// local port: HTTP.sys/http.sys traffic does not trigger the normal firewall prompt.
    /// </summary>
    private void WarnIfRendererNeverConnects(UpnpDeviceDescriptor device)
    {
        _ = Task.Delay(System.TimeSpan.FromSeconds(8)).ContinueWith(_ =>
        {
            // The device check skips the warning if a different device is cast to within the 8
            // seconds.
            if (IsCasting && CurrentTarget == device && !_mediaServer.HasServedAudioRequest)
            {
                _log.Warning($"Cast to {device.FriendlyName} accepted the SOAP commands but never actually requested the audio stream. This is almost always a missing Windows Firewall inbound rule for the local media server port (HTTP.sys traffic does not trigger the normal firewall prompt) — see UPNP_TODO.md item 9.");
            }
        });
    }

    public async Task StopCastingAsync()
    {
        if (!IsCasting)
        {
            return;
        }

        // Cleared first so event handlers stop enqueuing while the queues are cancelled and
        // drained.
        IsCasting = false;
        _transportQueue.Cancel();
        _volumeQueue.Cancel();
        await _transportQueue.DrainAsync().ConfigureAwait(false);
        await _volumeQueue.DrainAsync().ConfigureAwait(false);
        // Local volume is restored before the engine stops, so the player is audible again even if
        // StopAsync fails.
        RestoreLocalOutput();

        if (_activeEngine is not null)
        {
            try
            {
                await _activeEngine.StopAsync().ConfigureAwait(false);
            }
            catch (Exception failure)
            {
                _log.Warning($"CastToCoordinator: remote stop failed: {failure.GetType().Name}: {failure.Message}");
            }

            _activeEngine = null;
        }

        _mediaServer.Stop();
        _player.StopNetworkCast();
        _mediaUri = null;
        CurrentTarget = null;

        CastingStateChanged?.Invoke(this, EventArgs.Empty);
    }

    private void MuteLocalOutputIfRequested()
    {
        if (!HeliumGlobal.Instance.MuteLocalWhileCasting)
        {
            return;
        }

        // Remembers the level to put back; the remote volume was already sent from this value.
        _localVolumeBeforeCast = _player.Volume;
        _player.Volume = 0;
    }

    private void RestoreLocalOutput()
    {
        if (!_localVolumeBeforeCast.HasValue)
        {
            return;
        }

        _player.Volume = _localVolumeBeforeCast.Value;
        _localVolumeBeforeCast = null;
    }

    private static string ResolveAlbumArtRoute(int albumId)
    {
        return $"/art?albumId={albumId}";
    }

    private Uri? BuildAlbumArtUri(int albumId)
    {
        return _mediaUri is null ? null : new Uri(_mediaUri, ResolveAlbumArtRoute(albumId));
    }

    private byte[] ResolveCurrentAlbumArt()
    {
        // served from the album picture file of the current track.
        HeliumTrack? current = _player.CurrentTrack;
        if (current is null)
        {
            // An empty array is served when no track or picture file exists.
            return System.Array.Empty<byte>();
        }

        string? picturePath = _albumViewBusiness.GetAlbumPictureFile(current.AlbumId);
        if (string.IsNullOrEmpty(picturePath) || !System.IO.File.Exists(picturePath))
        {
            return System.Array.Empty<byte>();
        }

        return System.IO.File.ReadAllBytes(picturePath);
    }

    #endregion
}
