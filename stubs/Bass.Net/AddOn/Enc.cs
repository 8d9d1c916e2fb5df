// Stand-in for Bass.Net's Un4seen.Bass.AddOn.Enc (the BASSenc add-on). No encoder is started
// (handle 0): the command line is never run, and BASS_ErrorGetCode says why.
using System;

namespace Un4seen.Bass.AddOn.Enc
{
    public delegate void ENCODEPROC(int handle, int channel, IntPtr buffer, int length, IntPtr user);

    [Flags]
    public enum BASSEncode
    {
        BASS_ENCODE_DEFAULT = 0,
        BASS_ENCODE_NOHEAD = 1,
        BASS_ENCODE_FP_16BIT = 2,
        BASS_ENCODE_AUTOFREE = 4,
        BASS_ENCODE_PCM = 8
    }

    public enum BASSEncodeCount
    {
        BASS_ENCODE_COUNT_IN = 0
    }

    public static class BassEnc
    {
        public static int BASS_Encode_Start(int handle, string cmdline, BASSEncode flags, ENCODEPROC proc, IntPtr user) => StandIn.NoHandle();

        public static int BASS_Encode_Start(int handle, string cmdline, BASSEncode flags, ENCODEPROC proc, IntPtr user, int limit) => StandIn.NoHandle();

        public static bool BASS_Encode_Stop(int handle) => StandIn.False();

        public static long BASS_Encode_GetCount(int handle, BASSEncodeCount count)
        {
            StandIn.Fail(BASSError.BASS_ERROR_NOTAVAIL);
            return -1;
        }
    }
}
