/*
 * Holds one track's placement in a mix: its file, start offset, duration, fade lengths, tempo
 * values and beat-matching flags, with only EndPos and FadeOutPos computed.
 */
namespace Helium.App.Features.Joiner
{
    public class MixTrackHolder
    {
        public double FadeIn { get; set; }
        public double FadeOut { get; set; }
        public double Duration { get; set; }
        public string Filename { get; set; }
        public double StartOffset { get; set; }
        public double EndPos { get { return StartOffset + Duration; } }
        /// <summary>
        /// Example: StartOffset 10, Duration 180 and FadeOut 5 give EndPos 190 and FadeOutPos 185.
        /// </summary>
        public double FadeOutPos { get { return EndPos - FadeOut; } }
        public int Source { get; set; }
        public MixStates MixState { get; set; }
        public double PitchBpm { get; set; }
        public double SourceBpm { get; set; }
        public bool Crossfade { get; set; }
        public double RelativeStartPosition { get; set; }
        public double BeatOffset { get; set; }
        public bool BeatMatch { get; set; }
        public int BeatMatchCount { get; set; }
    }
}
