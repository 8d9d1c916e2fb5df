namespace Helium.Audio.Analysis;

/// <summary>
/// One feature's entry in an <see cref="AudioAnalysisModel"/>: the raw value is normalised
/// linearly from [<see cref="Min"/>, <see cref="Max"/>] onto [0, 1] and then weighted by
/// <see cref="Weight"/>. A non-positive weight leaves the feature out of the score.
/// </summary>
public sealed class AudioAnalysisFeatureCoeff
{
    public AudioAnalysisFeatureCoeff(float min, float max, float weight)
    {
        Min = min;
        Max = max;
        Weight = weight;
    }

    /// <summary>Raw value that normalises to 0.</summary>
    public float Min { get; }

    /// <summary>Raw value that normalises to 1.</summary>
    public float Max { get; }

    /// <summary>Share of the feature in the weighted average.</summary>
    public float Weight { get; }
}
