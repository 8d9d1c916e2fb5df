using Helium.App.Infrastructure.Bootstrapper;
using Un4seen.Bass;

namespace Helium.App.Classes.BassHelpers;

public static class BassRaymarcherFft
{
    public enum BarHeightScalingStyles
    {
        /// <summary>
        ///     Do not scale bar heights
        /// </summary>
        None,

        /// <summary>
        ///     Scale bar heights by dB (Decibel)
        /// </summary>
        Decibel,

        /// <summary>
        ///     Scale bar heights by square root
        /// </summary>
        Sqrt,

        /// <summary>
        ///     Scale bar heights linearly
        /// </summary>
        Linear
    }

    private const double MIN_DB_VALUE = -90;
    private const double MAX_DB_VALUE = 0;
    /// <summary>
    /// A 90 dB span: -90 dB maps to 0 and 0 dB maps to 1.
    /// </summary>
    private const double DB_SCALE = (MAX_DB_VALUE - MIN_DB_VALUE);

    /// <summary>
    ///     Returns the waveform data for the waveform visibility effects
    /// </summary>
    /// <param name="fftSize">The amount of data required</param>
    public static float[] GetWaveFormData(int fftSize)
    {
        var player = ServiceLocator.Instance.BassPlayer;

        var fftData = new float[fftSize];
        var lstData = new float[fftSize];

        // Reads fftSize float samples (-1 to 1, as the mixer is a float stream) of the mixer's
        // current sample data. Each becomes sample + 0.5, the scale of (16-bit sample + 16384) /
        // 32768, so silence gives 0.5.
        Bass.BASS_ChannelGetData(player.ActiveMixerHandle, fftData, fftSize * sizeof(float));

        for (var a = 0; a <= fftSize - 1; a += 1)
        {
            lstData[a] = fftData[a] + 0.5f;
        }

        return lstData;
    }

    /// <summary>
    ///     Returns the FFT data for the FFT visibility effects
    /// </summary>
    /// <param name="fftSize">The amount of data required</param>
    public static float[] GetFft(int fftSize)
    {
        var player = ServiceLocator.Instance.BassPlayer;

        // Sized for the 4096 values the native call always writes, however few are asked for.
        var fftData = new float[Math.Max(fftSize, 4096)];
        var linearDb = new float[fftSize];
        var normalizedData = new float[fftSize];

        const BASSData fourKibSamples = BASSData.BASS_DATA_FFT8192;
        // FFT8192 yields 4096 magnitudes per call.
        Bass.BASS_ChannelGetData(player.ActiveMixerHandle, fftData, (int)fourKibSamples);

        for (var i = 0; i < fftSize; i++)
        {
            // Example: a magnitude of 0.001 is -60 dB, which gives (-60 + 90) / 90 ≈ 0.33. Anything
            // below -90 dB, such as a zero magnitude, counts as -90 dB and gives 0.
            var dB = (Math.Max(20.0 * Math.Log10(fftData[i]), MIN_DB_VALUE) - MIN_DB_VALUE) / DB_SCALE * 1.0;
            linearDb[i] = (float)dB;
        }

        var amplitude_min = linearDb.Min();
        var amplitude_max = linearDb.Max();

        for (var i = 0; i < fftSize; i++)
        {
            // Rescales the values to 0..1 within this frame. If all values are equal, as in
            // silence, every result is 0.
            normalizedData[i] = amplitude_max > amplitude_min ? (linearDb[i] - amplitude_min) / (amplitude_max - amplitude_min) : 0;
        }


        return normalizedData;
    }
}
