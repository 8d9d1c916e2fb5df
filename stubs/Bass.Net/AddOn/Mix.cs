// Stand-in for Bass.Net's Un4seen.Bass.AddOn.Mix (the BASSmix add-on). No mixer is made (handle 0)
// and channel calls fail; BASS_ErrorGetCode says why.
using System;

namespace Un4seen.Bass.AddOn.Mix
{
    public enum BASSMIXEnvelope
    {
        BASS_MIXER_ENV_VOL = 1
    }

    public struct BASS_MIXER_NODE
    {
        public long pos;
        public float val;

        public BASS_MIXER_NODE(long pos, float val)
        {
            this.pos = pos;
            this.val = val;
        }
    }

    public static class BassMix
    {
        public static int BASS_Mixer_StreamCreate(int freq, int chans, BASSFlag flags) => StandIn.NoHandle();

        public static bool BASS_Mixer_StreamAddChannel(int handle, int channel, BASSFlag flags) => StandIn.False();

        public static bool BASS_Mixer_ChannelRemove(int handle) => StandIn.False();

        public static bool BASS_Mixer_ChannelPlay(int handle) => StandIn.False();

        public static bool BASS_Mixer_ChannelPause(int handle) => StandIn.False();

        public static int BASS_Mixer_ChannelSetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user) => StandIn.NoHandle();

        public static bool BASS_Mixer_ChannelRemoveSync(int handle, int sync) => StandIn.False();

        public static bool BASS_Mixer_ChannelSetEnvelope(int handle, BASSMIXEnvelope type, BASS_MIXER_NODE[] nodes, int count) => StandIn.False();

        /// <summary>
        /// Returns -1 and leaves value as it was passed, whereas Bass.Net returns the envelope
        /// position and writes the current envelope value into value.
        /// </summary>
        public static long BASS_Mixer_ChannelGetEnvelopePos(int handle, BASSMIXEnvelope type, ref float value)
        {
            StandIn.Fail(BASSError.BASS_ERROR_NOTAVAIL);
            return -1;
        }
    }
}
