/*
 * Adapts an IBassPlayer to IPlaybackEngine so that local playback can be driven like any other
 * playback target. Each command calls the player synchronously, raises StateChanged with the
 * playing flag that command implies, and returns an already completed task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Upnp;
using Helium.App.Classes.BassHelpers;
using Helium.App.Models.Types;
using Helium.Upnp.Playback;

namespace Helium.App.Classes.Upnp
{
    public sealed class LocalBassEngine : IPlaybackEngine
    {
        private readonly IBassPlayer _player;

        public LocalBassEngine(IBassPlayer player)
        {
            _player = player;
        }

        public PlaybackTarget Target => PlaybackTarget.Local;

        /// <summary>
        /// Reads the player's live state on each access instead of keeping a copy, so it can differ
        /// from the last StateChanged value.
        /// </summary>
        public bool IsPlaying => _player.IsPlaying;

        public event EventHandler<PlaybackStateChangedEventArgs>? StateChanged;

        public Task PlayAsync(HeliumTrack track, CancellationToken ct = default)
        {
            _player.PlayTrack(track, false, false);
            // The flag sent to subscribers comes from the command itself and is not read back from
            // _player.
            StateChanged?.Invoke(this, new PlaybackStateChangedEventArgs { IsPlaying = true });
            return Task.CompletedTask;
        }

        public Task PauseAsync()
        {
            _player.Pause();
            StateChanged?.Invoke(this, new PlaybackStateChangedEventArgs { IsPlaying = false });
            return Task.CompletedTask;
        }

        public Task ResumeAsync()
        {
            _player.Pause();
            StateChanged?.Invoke(this, new PlaybackStateChangedEventArgs { IsPlaying = true });
            return Task.CompletedTask;
        }

        public Task StopAsync()
        {
            _player.Stop();
            StateChanged?.Invoke(this, new PlaybackStateChangedEventArgs { IsPlaying = false });
            return Task.CompletedTask;
        }
    }
}
