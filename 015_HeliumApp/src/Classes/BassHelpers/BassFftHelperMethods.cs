using Helium.App.Models;
using Un4seen.Bass;

namespace Helium.App.Classes.BassHelpers;

public static class BassFftHelperMethods
{
    /// <summary>
    ///     Gets the spectrogram scaling setting, falling back to a default when it is not set.
    /// </summary>
    public static double SpectrogramScale
    {
        // 0 counts as unset: it becomes 5 and is written back to the setting.
        get
        {
            var scale = HeliumGlobal.Instance.SpectogramScaling;
            if (scale == 0)
            {
                HeliumGlobal.Instance.SpectogramScaling = 5;
                scale = 5;
            }

            return scale;
        }
    }

    /// <summary>
    ///     Gets the fft constructing options based on the application's spectrogram quality setting.
    ///     Also see https://www.un4seen.com/doc/#bass/BASS_ChannelGetData.html
    /// </summary>
    /// <returns>Spectrogram options</returns>
    public static SpectrogramOptions GetSpectrogramOptions()
    {
        (int fftSize, int flag, double scale, int freq) options;

        // fftSize + 1 equals the number of floats each flag returns, e.g. 511 + 1 = 512 bins for
        // FFT1024. A freq of -1 disables partial redraws.
        switch (HeliumGlobal.Instance.SpectogramQuality)
        {
            case SpectogramQuality.Low:

                options = (511, (int)BASSData.BASS_DATA_FFT1024, 43.1, 2000);

                break;
            case SpectogramQuality.Medium:

                options = (
                    1023, (int)BASSData.BASS_DATA_FFT2048, 21.58,
                    1400);

                break;
            case SpectogramQuality.Good:

                options = (4095, (int)BASSData.BASS_DATA_FFT8192, 5.39,
                    500);

                break;
            case SpectogramQuality.Extreme:

                options = (8191, (int)BASSData.BASS_DATA_FFT16384, 2.7,
                    -1);

                break;
            default:

                options = (511, 0, 43.1, 1000);
                break;
        }

        return new SpectrogramOptions(options.fftSize, options.flag, options.scale, options.freq);
    }

    /// <summary>
    ///     Calculates the peak value of the FFT data.
    /// </summary>
    /// <param name="fftData">The fft data</param>
    /// <param name="fftSize">The fft size to calculate the peak for</param>
    /// <param name="spectrogramScale">Spectrogram scaling</param>
    /// <param name="partial">Whether the peak calculation is only partial</param>
    /// <param name="calculatedLength">
    ///     If a partial calculation. The amount of fft data that was already calculated. Only used
    ///     when calculating partial peak values.
    /// </param>
    /// <returns>The fft data peak value</returns>
    public static double CalculateFftPeak(List<float[]> fftData, int fftSize, double spectrogramScale, bool partial, double calculatedLength)
    {
        // Samples 1920 evenly spaced frames, one per spectrogram column. For example, 9600 frames
        // give a pixelCount of 5.
        var want_bands = fftSize + 1;
        // Groups bins into rows of fftSize / 160 bins, which gives about 160 rows. For 511 that is
        // about 3.19 bins per row.
        var the_scale = fftSize / 160.0;
        var pixelCount = fftData.Count / 1920.0;

        if (partial)
            pixelCount = calculatedLength / 1920.0;
        var spectrogramProgress = 0.0;

        var totalFftMin = 2147483647.0;
        var totalFftMax = -2147483648.0;

        // Calculate peak value to be able to normalize song height to spectrogram height, and also be able to get the highest/lowest values by the song entire song
        for (var k = 0; k < 1920; k++)
        {
            var peakFftY = 0;
            var oldFftY = 0.0f;

            // Stops at the first column that lies beyond the frames read so far.
            if (partial && (int)spectrogramProgress >= fftData.Count)
                break;

            for (var y = 1; y < want_bands; y++)
            {
                // Frames or bins that are out of range are skipped rather than indexed.
                if (spectrogramProgress < 0 || spectrogramProgress >= fftData.Count ||
                    y >= fftData[(int)spectrogramProgress].Length)
                    continue;

                // A better way for calculating spectrogram height value
                var height =
                    (int)(Math.Sqrt(fftData[(int)spectrogramProgress][y]) * spectrogramScale *
                          65535.0);

                if (peakFftY < height) peakFftY = height;

                if (totalFftMin > peakFftY) totalFftMin = peakFftY;

                if (totalFftMax < peakFftY) totalFftMax = peakFftY;

                var newFftY = (float)Math.Round(y / the_scale) - 1;
                if (newFftY > oldFftY)
                {
                    oldFftY = newFftY;
                    peakFftY = 0;
                }
            }

            spectrogramProgress += pixelCount;
        }

        // If fftData is empty, this is still -2147483648.
        return totalFftMax;
    }
}
