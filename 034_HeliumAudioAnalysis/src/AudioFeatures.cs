namespace Helium.Audio.Analysis;

/// <summary>
/// Feature bundle produced by an <see cref="IAudioAnalyzer"/> implementation for a
/// single audio signal. The set captures loudness, brightness, spectral variability,
/// transient density, tempo and spectral shape so it can be mapped into a 1-10 DJ
/// energy score by <see cref="AudioFeatureScorer"/>.
/// </summary>
/// <param name="LoudnessDb">Loudness in dBFS.</param>
/// <param name="Centroid">Spectral centroid in Hz.</param>
/// <param name="CentroidStd">Spectral centroid standard deviation in Hz (across frames). Lower value indicates steady-state content; higher value indicates sweeps or wide-band transients.</param>
/// <param name="Flux">Spectral flux. Higher = more transient energy.</param>
/// <param name="OnsetsPerSecond">Detected onset count divided by track duration in seconds.</param>
/// <param name="Bpm">Estimated tempo in BPM. Zero when no usable tempo is detected.</param>
/// <param name="CrestFactor">Peak amplitude divided by RMS over the full signal. Higher = more dynamic; compressed masters drift low.</param>
/// <param name="SubRatio">Ratio of sub-bass energy to total energy.</param>
/// <param name="BassRatio">Ratio of bass energy to total energy.</param>
/// <param name="KickRatio">Ratio of kick-drum band energy to total energy.</param>
public readonly record struct AudioFeatures(
    float LoudnessDb,
    float Centroid,
    float CentroidStd,
    float Flux,
    float OnsetsPerSecond,
    float Bpm,
    float CrestFactor,
    float SubRatio,
    float BassRatio,
    float KickRatio)
{
    /// <summary>
    /// True when loudness, centroid and flux are all zero. Useful to filter out
    /// analyser-level "silent input" results.
    /// </summary>
    public bool IsEmpty => LoudnessDb == 0f && Centroid == 0f && Flux == 0f;
}
