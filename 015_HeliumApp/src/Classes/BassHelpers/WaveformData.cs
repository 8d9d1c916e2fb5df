namespace Helium.App.Classes.BassHelpers
{
    /// <summary>
    /// Per-column waveform data: Extrema holds the (Min, Max) pair for each column of each channel.
    /// </summary>
    public class WaveformData
    {
        // extremes per column per channel: (Min,Max)
        public (float Min, float Max)[][] Extrema;
        public int Channels;
        public int DataPoints;
        public double[] Hues;
        public double TotalDurationSeconds;
    }
}
