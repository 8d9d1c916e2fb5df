namespace Helium.App.Classes.BassHelpers;

/// <summary>
/// Holds the raw precomputed spectrogram and its Y-mapping parameters.
/// Spectrogram[x] = FFT bins computed at byte offset startBytes + x*((endBytes - startBytes)/Width)
/// </summary>
public class SpectrogramData
{
    // [ pixelX ][ frequencyBin ]
    public float[][] Spectrogram { get; set; }

    // Width of the bitmap (number of columns)
    public int Width { get; set; }

    // Height of the bitmap (number of rows)
    public int Height { get; set; }

    // Number of FFT bins per column (fftSize / 2)
    public int BinCount { get; set; }

    // Maximum raw magnitude seen across all bins/columns
    public int FftPeak = 1;

    // Running peak while precomputing (used for progressive rendering)
    public int RunningPeak = 1;

    // True once the full spectrogram has been computed
    public bool IsComplete = false;
}
