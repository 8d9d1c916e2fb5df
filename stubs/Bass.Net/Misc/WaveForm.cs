// Stand-in for Bass.Net's Un4seen.Bass.Misc.WaveForm (waveform rendering of a file). The stand-in
// decodes nothing: RenderStart fails and Wave stays null.
using System;

namespace Un4seen.Bass.Misc
{
    public delegate void WAVEFORMPROC(int framesDone, int framesTotal, TimeSpan elapsedTime, bool finished);

    public class WaveForm
    {
        public enum WAVEFORMDRAWTYPE
        {
            Stereo = 0
        }

        [Flags]
        public enum MARKERDRAWTYPE
        {
            Line = 1,
            Name = 2
        }

        public struct WaveLevel
        {
            public short left;
            public short right;
        }

        public class WaveBuffer
        {
            public WaveLevel[] data = Array.Empty<WaveLevel>();
        }

        private readonly string _fileName;

        /// <summary>
        /// proc and win are dropped, so no progress callback is ever made; Bass.Net's WaveForm
        /// keeps both and reports rendering progress through proc.
        /// </summary>
        public WaveForm(string fileName, WAVEFORMPROC proc, object win)
        {
            _fileName = fileName;
        }

        public float FrameResolution { get; set; }
        public int CallbackFrequency { get; set; }
        public WAVEFORMDRAWTYPE DrawWaveForm { get; set; }
        public MARKERDRAWTYPE DrawMarker { get; set; }
        public float MarkerLength { get; set; }
        public bool UseSimpleScan { get; set; }
        public bool DetectBeats { get; set; }

        public WaveBuffer Wave { get; private set; }

        public bool RenderStart(bool background, BASSFlag flags)
        {
            StandIn.NoStream(_fileName);
            return false;
        }
    }
}
