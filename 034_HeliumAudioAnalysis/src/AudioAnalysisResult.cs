namespace Helium.Audio.Analysis;

/// <summary>
/// Result returned by <see cref="IAudioAnalyzer"/>. Carries the analyser's headline
/// descriptors: tempo, brightness, loudness, spectral centroid and an optional key.
/// </summary>
/// <param name="Bpm">Estimated tempo in BPM. Zero when no usable tempo was detected.</param>
/// <param name="Temperature">Brightness indicator.</param>
/// <param name="LoudnessDb">Headline loudness in dBFS.</param>
/// <param name="Centroid">Spectral centroid in Hz.</param>
/// <param name="Key">Optional musical key.</param>
public record AudioAnalysisResult(float Bpm, float Temperature, float LoudnessDb, float Centroid, string? Key = null);
