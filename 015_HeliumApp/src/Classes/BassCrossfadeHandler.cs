/*
 * Cross-fades between two streams inside a BASS mixer. SetupCrossfade picks a fade length, gives
 * the active stream a volume envelope from 1 to 0 and adds the inactive stream with an envelope
 * from 0 to 1 over the same span, then registers a one-time end sync on the active stream. The
 * caller then polls CheckCrossfadeComplete and, once it returns true, calls CompleteCrossfade to
 * remove and free the faded stream. IsCrossfading and the stored sync handle are the state shared
 * across these calls, and Reset clears them.
 */
using System;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Mix;

namespace Helium.App.Classes
{
    public class BassCrossfadeHandler : IBassCrossfadeHandler
    {
        private static IImLog Log => ServiceLocator.Instance.Log;

        /// <summary>
        /// Kept in a field so the delegate handed to native BASS stays referenced for as long as
        /// the sync can fire; a delegate held only in a local could be garbage collected.
        /// </summary>
        private SYNCPROC _endSyncCrossfade;
        private int _endSyncHandleCrossfade;

        public Action OnCrossfadeEndSync { get; set; }

        public bool IsCrossfading { get; private set; }

        public bool SetupCrossfade(BassStream activeStream, BassStream inactiveStream, int mixerHandle, Action removeEndSyncAction)
        {
            Log.Debug("SetupCrossfade");
            
            // The fade is the shorter of the time left and the configured length: at 195 s of a
            // 200 s song with an 8 s setting it is 5 s, and at 199.5 s it is 0.5 s, which the
            // check below rejects.
            var crossfadeSeconds = Math.Min(
                activeStream.SongLength - activeStream.PositionAsDouble,
                HeliumGlobal.Instance.CrossfadeLength);
            
            Log.Debug($"FadeLength: {crossfadeSeconds}");

            if (crossfadeSeconds < 1)
            {
                Log.Debug("Fade length too short, skipping crossfade");
                return false;
            }

            // Set only after the length check, so a skipped fade leaves the handler idle and the
            // caller's end sync untouched.
            IsCrossfading = true;

            if (removeEndSyncAction != null)
            {
                removeEndSyncAction();
            }

            // Envelope positions count bytes of the mixer's output, so the seconds are converted
            // with the mixer handle rather than the source stream.
            var crossfadeBytes = Bass.BASS_ChannelSeconds2Bytes(mixerHandle, crossfadeSeconds);

            var fadeOutEnvelope = new BASS_MIXER_NODE[]
            {
                new BASS_MIXER_NODE(0, 1),
                new BASS_MIXER_NODE(crossfadeBytes, 0)
            };
            BassMix.BASS_Mixer_ChannelSetEnvelope(activeStream.Stream, BASSMIXEnvelope.BASS_MIXER_ENV_VOL, fadeOutEnvelope, 2);

            _endSyncCrossfade = OnEndSyncCrossfade;
            // ONETIME makes BASS drop the sync after it fires once, when the active stream reaches
            // its end.
            _endSyncHandleCrossfade = Bass.BASS_ChannelSetSync(
                activeStream.Stream,
                BASSSync.BASS_SYNC_END | BASSSync.BASS_SYNC_ONETIME,
                0,
                _endSyncCrossfade,
                IntPtr.Zero);

            // A failed add is only logged; setup still applies the fade-in envelope and returns
            // true.
            if (!BassMix.BASS_Mixer_StreamAddChannel(mixerHandle, inactiveStream.Stream,
                BASSFlag.BASS_MIXER_NORAMPIN | BASSFlag.BASS_STREAM_AUTOFREE))
            {
                var error = Bass.BASS_ErrorGetCode();
                Log.Warning($"Failed to add inactive stream to mixer: {error}");
            }

            // For a track with a positive ParentDetailId, playback starts at SongOffset seconds;
            // the position is in the stream's own bytes, hence its own handle.
            if (inactiveStream.Track?.ParentDetailId > 0)
            {
                var offset = Bass.BASS_ChannelSeconds2Bytes(inactiveStream.Stream, inactiveStream.Track.SongOffset);
                Bass.BASS_ChannelSetPosition(inactiveStream.Stream, offset);
                Log.Debug($"SetOffsetX-fade: {offset}");
            }

            var fadeInEnvelope = new BASS_MIXER_NODE[]
            {
                new BASS_MIXER_NODE(0, 0),
                new BASS_MIXER_NODE(Bass.BASS_ChannelSeconds2Bytes(mixerHandle, crossfadeSeconds), 1)
            };
            BassMix.BASS_Mixer_ChannelSetEnvelope(inactiveStream.Stream, BASSMIXEnvelope.BASS_MIXER_ENV_VOL, fadeInEnvelope, 2);

            Log.Debug("Crossfade setup complete");
            return true;
        }

        public bool CheckCrossfadeComplete(BassStream activeStream)
        {
            if (!IsCrossfading)
                return false;

            // Starts at 1 so that, if the call leaves it unwritten, the check reports not
            // complete.
            float envPos = 1f;
            BassMix.BASS_Mixer_ChannelGetEnvelopePos(activeStream.Stream, BASSMIXEnvelope.BASS_MIXER_ENV_VOL, ref envPos);
            return envPos <= 0f;
        }

        public void CompleteCrossfade(BassStream activeStream)
        {
            Log.Debug("CompleteCrossfade - removing faded stream");

            // The handle is non-zero only while a sync set by SetupCrossfade has not been removed
            // here; removing it keeps OnCrossfadeEndSync from firing for a stream about to be
            // freed.
            if (_endSyncHandleCrossfade != 0)
            {
                Bass.BASS_ChannelRemoveSync(activeStream.Stream, _endSyncHandleCrossfade);
                _endSyncHandleCrossfade = 0;
            }

            // Taken out of the mixer before Free so the mixer does not keep a freed source.
            BassMix.BASS_Mixer_ChannelRemove(activeStream.Stream);
            activeStream.Free();

            IsCrossfading = false;
            Log.Debug("Crossfade complete");
        }

        public void Reset()
        {
            // Clears the fields only; any sync still registered in BASS is not removed.
            IsCrossfading = false;
            _endSyncHandleCrossfade = 0;
            _endSyncCrossfade = null;
        }

        private void OnEndSyncCrossfade(int handle, int channel, int data, IntPtr user)
        {
            Log.Debug("EndSyncCrossfade callback fired");
            OnCrossfadeEndSync?.Invoke();
        }
    }
}
