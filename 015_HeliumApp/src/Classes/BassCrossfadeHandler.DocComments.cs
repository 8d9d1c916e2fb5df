using System;
using System.Diagnostics;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Mix;

namespace Helium.App.Classes
{
    /// <summary>
    /// <para>Description:</para>
    /// <para>Calculates the fade position programmatically via 
    /// <see cref="Bass.BASS_ChannelSeconds2Bytes(int, double)"/> and applies a fade-out and fade-in
    /// to the two streams over at most the configured <c>CrossfadeLength</c> seconds.</para>
    /// </summary>
    public class BassCrossfadeHandler : IBassCrossfadeHandler
    {
        private static IImLog Log => ServiceLocator.Instance.Log;

        /// <summary>
        /// The delegate is held in a field so the garbage collector cannot reclaim it while BASS
        /// still holds the native callback pointer.
        /// </summary>
        private SYNCPROC _endSyncCrossfade;
        private int _endSyncHandleCrossfade;

        public Action OnCrossfadeEndSync { get; set; }

        public bool IsCrossfading { get; private set; }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Sets up a crossfade between two streams. This method handles both fade-out of the
        /// active stream and fade-in of the new stream if the timing conditions are met.</para>
        /// </summary>
        /// <param name="activeStream">The currently playing stream being faded out.</param>
        /// <param name="inactiveStream">The stream that will be faded in.</param>
        /// <param name="mixerHandle">The mixer handle for the mixing operation.</param>
        /// <param name="removeEndSyncAction">Action to remove the end sync from the active
        /// stream.</param>
        /// <returns><see langword="true"/> if the crossfade was successfully initiated.</returns>
        public bool SetupCrossfade(BassStream activeStream, BassStream inactiveStream, int mixerHandle, Action removeEndSyncAction)
        {
            Log.Debug("SetupCrossfade");

            // The fade never runs past the end of the active track: with 4 s left and a
            // CrossfadeLength of 8, the fade lasts 4 s.
            var fadeLength = Math.Min(activeStream.SongLength - activeStream.PositionAsDouble, Models.HeliumGlobal.Instance.CrossfadeLength);

            Log.Debug($"FadeLength: {fadeLength}");

            // Under one second remaining there is no crossfade, and the caller keeps normal
            // end-of-track handling.
            if (fadeLength < 1)
            {
                Log.Debug("Fade length too short, skipping crossfade");
                return false;
            }

            // Set before the envelopes are applied so CheckCrossfadeComplete starts polling from
            // this point.
            IsCrossfading = true;

            // Remove existing end sync from active stream
            removeEndSyncAction?.Invoke();

            // Setup fade-out on the active stream (position + Xs → 0)
            var fadeOutPosition = Bass.BASS_ChannelSeconds2Bytes(mixerHandle, fadeLength);

            // Positions are mixer bytes from the moment the envelope is set, so the ramp begins at
            // the current position, not at the track start.
            var activeEnvNodes = new[]
            {
                new BASS_MIXER_NODE(0, 1f),             // Start: volume 1
                new BASS_MIXER_NODE(fadeOutPosition, 0), // End: volume 0
            };

            BassMix.BASS_Mixer_ChannelSetEnvelope(activeStream.Stream, BASSMIXEnvelope.BASS_MIXER_ENV_VOL, activeEnvNodes, 2);

            // Setup end sync on active stream for cleanup
            _endSyncCrossfade = OnEndSyncCrossfade;
            // ONETIME means the sync fires at most once, on the first end reached by the faded-out
            // stream.
            _endSyncHandleCrossfade = Bass.BASS_ChannelSetSync(
                activeStream.Stream,
                BASSSync.BASS_SYNC_END | BASSSync.BASS_SYNC_ONETIME,
                0,
                _endSyncCrossfade,
                IntPtr.Zero);

            // Add inactive stream to the mixer
            if (!BassMix.BASS_Mixer_StreamAddChannel(mixerHandle, inactiveStream.Stream,
                    BASSFlag.BASS_STREAM_AUTOFREE | BASSFlag.BASS_MIXER_NORAMPIN))
            {
                var error = Bass.BASS_ErrorGetCode();
                Log.Warning($"Failed to add inactive stream to mixer: {error}");
            }

            // Set offset on inactive stream if needed
            if (inactiveStream.Track?.ParentDetailId > 0)
            {
                // When the track has a parent detail, it starts at its SongOffset within the
                // shared stream rather than at zero.
                var offsetPosition = Bass.BASS_ChannelSeconds2Bytes(inactiveStream.Stream, inactiveStream.Track.SongOffset);
                Bass.BASS_ChannelSetPosition(inactiveStream.Stream, offsetPosition);
                Log.Debug($"SetOffsetX-fade: {offsetPosition}");
            }

            // Setup fade-in (0 → 1 over the same Xs)
            var fadeInNodes = new[]
            {
                new BASS_MIXER_NODE(0, 0),                                                       // Start: volume 0
                new BASS_MIXER_NODE(Bass.BASS_ChannelSeconds2Bytes(mixerHandle, fadeLength), 1f), // End: volume 1
            };

            // The fade-in uses the same byte length as the fade-out, so both ramps finish
            // together.
            BassMix.BASS_Mixer_ChannelSetEnvelope(inactiveStream.Stream, BASSMIXEnvelope.BASS_MIXER_ENV_VOL, fadeInNodes, 2);

            Log.Debug("Crossfade setup complete");

            return true;
        }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Checks if crossfade is complete based on envelope position, polled via
        /// <see cref="BassMix.BASS_Mixer_ChannelGetEnvelopePos"/>.</para>
        /// </summary>
        /// <param name="activeStream">The stream being faded out.</param>
        /// <returns><see langword="true"/> if crossfade is complete, <see langword="false"/> otherwise.</returns>
        public bool CheckCrossfadeComplete(BassStream activeStream)
        {
            if (!IsCrossfading)
                return false;

            // Starts at 1 so that a failed envelope query reads as not finished.
            var envPos = 1f;
            BassMix.BASS_Mixer_ChannelGetEnvelopePos(activeStream.Stream, BASSMIXEnvelope.BASS_MIXER_ENV_VOL, ref envPos);

            // The crossfade counts as done once the fade-out envelope has reached volume 0.
            return envPos <= 0f;
        }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Performs cleanup after crossfade is complete.</para>
        /// </summary>
        /// <param name="activeStream">The faded-out stream to remove.</param>
        public void CompleteCrossfade(BassStream activeStream)
        {
            Log.Debug("CompleteCrossfade - removing faded stream");

            // The sync handle is removed before the stream is freed, so the end callback cannot
            // fire for a stream that no longer exists.
            if (_endSyncHandleCrossfade != 0)
            {
                Bass.BASS_ChannelRemoveSync(activeStream.Stream, _endSyncHandleCrossfade);
                _endSyncHandleCrossfade = 0;
            }

            BassMix.BASS_Mixer_ChannelRemove(activeStream.Stream);
            activeStream.Free();

            IsCrossfading = false;

            Log.Debug("Crossfade complete");
        }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Resets crossfade state without cleanup.</para>
        /// </summary>
        public void Reset()
        {
            // Only the fields are cleared; the streams, envelopes and any registered sync are left
            // as they are.
            IsCrossfading = false;
            _endSyncHandleCrossfade = 0;
            _endSyncCrossfade = null;
        }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Handler for end sync during crossfade - signals that the faded-out stream
        /// has reached its end.</para>
        /// </summary>
        private void OnEndSyncCrossfade(int handle, int channel, int data, IntPtr user)
        {
            Log.Debug("EndSyncCrossfade callback fired");

            // Fired on BASS's streaming thread
            OnCrossfadeEndSync?.Invoke();
        }
    }
}
