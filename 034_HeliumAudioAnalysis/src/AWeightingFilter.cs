using System;

namespace Helium.Audio.Analysis;

/// <summary>
/// Pure-functional A-weighting filter math (IEC 61672-1) plus a per-bin linear
/// gain table builder. All methods are static and stateless so the analyser
/// can call them directly without holding an instance.
///
/// A-weighting models the equal-loudness perception of the human ear: low
/// frequencies and the high-frequency extremes are heavily attenuated, with the
/// 1-8 kHz region carrying most of the perceived loudness.
/// </summary>
public static class AWeightingFilter
{
    /// <summary>
    /// IEC 61672-1 A-weighting transfer function in linear amplitude terms
    /// at the requested analysis frequency. The dB conversion uses
    /// <c>20 * log10(magnitude) + 2.0 dB</c>, the anchor that places the curve
    /// at about 0 dB at 1 kHz.
    /// </summary>
    /// <param name="freqHz">Analysis frequency in Hz.</param>
    /// <returns>Linear amplitude gain at <paramref name="freqHz"/>; <c>0</c> when the frequency is not positive.</returns>
    public static double GainLinear(double freqHz)
    {
        // Non-positive frequencies, including DC at bin 0, get zero gain and avoid log10 of zero.
        if (freqHz <= 0.0)
        {
            return 0.0;
        }

        double f2 = freqHz * freqHz;
        double f4 = f2 * f2;
        // The constants are the squares of the four corner frequencies of the weighting curve, so
        // every term is compared against f squared.
        double num = 148693636.0 * f4;
        double den = (f2 + 424.36000000000007) * Math.Sqrt((f2 + 11599.29) * (f2 + 544496.4099999999)) * (f2 + 148693636.0);
        double ra = num / den;
        // Going through dB and back multiplies the ratio by 10^(2/20), about 1.259, which lifts
        // the gain at 1 kHz to about 1.
        double aWeight = (20.0 * Math.Log10(ra)) + 2.0;
        return Math.Pow(10.0, aWeight / 20.0);
    }

    /// <summary>
    /// Build a per-bin A-weighting gain table for the requested FFT configuration.
    /// Bin <c>k</c> is centred at <c>k * sampleRate / (2 * fftBins)</c> Hz.
    /// </summary>
    /// <param name="sampleRate">Sample rate of the source audio in Hz.</param>
    /// <param name="fftBins">Number of bins the source FFT will produce.</param>
    /// <returns>Array of length <paramref name="fftBins"/> of linear amplitude gains.</returns>
    public static float[] BuildTable(int sampleRate, int fftBins)
    {
        if (sampleRate <= 0) throw new ArgumentOutOfRangeException(nameof(sampleRate));
        if (fftBins <= 0) throw new ArgumentOutOfRangeException(nameof(fftBins));
        var table = new float[fftBins];
        // Bins span 0 up to just below Nyquist: at 48000 Hz with 1024 bins each bin is 23.4375 Hz
        // wide.
        double binWidth = (double)sampleRate / (fftBins * 2);
        // A positive fftBins above int.MaxValue / 2 overflows fftBins * 2 before the division,
        // giving a negative width.
        for (int k = 0; k < fftBins; k++)
        {
            double freq = k * binWidth;
            table[k] = (float)GainLinear(freq);
        }
        return table;
    }
}
