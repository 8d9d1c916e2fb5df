// Stand-in for Bass.Net's Un4seen.Bass.AddOn.Fx (the BASS_FX add-on: tempo streams, BPM detection,
// BFX effects). Nothing is decoded: no tempo stream is made and no tempo is found (0).
using System;

namespace Un4seen.Bass.AddOn.Fx
{
    public delegate void BPMPROGRESSPROC(int channel, float percent, IntPtr user);

    [Flags]
    public enum BASSFXBpm
    {
        BASS_FX_BPM_BKGRND = 1,
        BASS_FX_BPM_MULT2 = 2,
        BASS_FX_FREESOURCE = 4
    }

    public enum BASSFXChan
    {
        BASS_BFX_CHANNONE = 0
    }

    public sealed class BASS_BFX_VOLUME
    {
        public BASSFXChan lChannel;
        public float fVolume;
    }

    public static class BassFx
    {
        public static float BASS_FX_BPM_DecodeGet(int channel, double startSec, double endSec, int minMaxBPM, BASSFXBpm flags, BPMPROGRESSPROC proc, IntPtr user)
        {
            StandIn.Fail(BASSError.BASS_ERROR_NOTAVAIL);
            return 0;
        }

        public static bool BASS_FX_BPM_Free(int handle) => StandIn.False();

        public static bool BASS_FX_BPM_CallbackReset(int handle) => StandIn.False();

        public static int BASS_FX_TempoCreate(int channel, BASSFlag flags) => StandIn.NoHandle();
    }
}
