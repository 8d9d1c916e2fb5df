using System;
using System.Collections.Generic;

namespace Helium.Audio.Analysis;

/// <summary>
/// Translates a flat <see cref="AudioFeatures"/> bundle into a 1-10 DJ energy score
/// using the weights, bounds, BPM floors, BPM ceilings and intercept packaged in an
/// <see cref="AudioAnalysisModel"/>. Pure: no I/O, no globals, no shared state.
/// </summary>
public static class AudioFeatureScorer
{
    /// <summary>
    /// Score an <see cref="AudioFeatures"/> bundle against an <see cref="AudioAnalysisModel"/>.
    /// Weighted contributions are clamped to [0, 1], scaled into the 1-10 energy band,
    /// then passed through the BPM floor / ceiling lookups before being rounded to two
    /// decimal places.
    /// </summary>
    /// <param name="features">Measurement bundle produced by the analyser.</param>
    /// <param name="model">Coefficient bundle to apply.</param>
    /// <returns>Energy score in the [1, 10] band rounded to two decimal places, or <c>0</c> for an empty bundle.</returns>
    public static float Score(AudioFeatures features, AudioAnalysisModel model)
    {
        ArgumentNullException.ThrowIfNull(model);

        if (features.IsEmpty)
        {
            return 0f;
        }

        // Features whose weight is non-positive or whose key is unknown add nothing to either sum,
        // so the average is taken only over the features actually used.
        double weightedSum = 0;
        double totalWeight = 0;
        foreach (var (featureKey, coeff) in model.Features)
        {
            if (coeff.Weight <= 0)
            {
                continue;
            }

            var raw = ResolveFeatureValue(features, featureKey);
            if (raw is null)
            {
                continue;
            }

            // Degenerate bounds normalise to 0, so such a feature still adds its weight and pulls
            // the average down rather than being skipped.
            float normalized = Normalize(raw.Value, coeff.Min, coeff.Max);
            weightedSum += normalized * coeff.Weight;
            totalWeight += coeff.Weight;
        }

        // The intercept is added after averaging, so it shifts the [0, 1] score directly; with no
        // usable features the score is 0 and the intercept is ignored.
        double rawScore = totalWeight > 0
            ? (weightedSum / totalWeight) + model.Intercept
            : 0;
        rawScore = Math.Clamp(rawScore, 0d, 1d);

        // Maps [0, 1] onto [1, 10]: a raw score of 0.5 gives 1 + 4.5 = 5.5.
        float result = (float)(1d + (rawScore * 9d));

        // The floor is applied before the ceiling, so when both match and the floor is higher the
        // ceiling wins.
        var floor = ResolveBpmFloor(features.Bpm, model.BpmFloor);
        if (floor > result)
        {
            result = floor;
        }

        var ceiling = ResolveBpmCeiling(features.Bpm, model.BpmCeiling);
        // A ceiling of 0 means no entry matched, so 0 can never be used as a real cap.
        if (ceiling > 0 && result > ceiling)
        {
            result = ceiling;
        }

        // Floor and ceiling values come from the model unchecked and may lie outside [1, 10].
        result = Math.Clamp(result, 1f, 10f);
        return (float)Math.Round(result, 2);
    }

    /// <summary>
    /// Look up the named feature on an <see cref="AudioFeatures"/> instance. Returns
    /// <c>null</c> when <paramref name="key"/> is not a known feature name so the
    /// caller can skip the coefficient.
    /// </summary>
    public static float? ResolveFeatureValue(AudioFeatures features, string? key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        return key switch
        {
            "loudnessDb" => features.LoudnessDb,
            "centroid" => features.Centroid,
            "flux" => features.Flux,
            "onsetsPerSecond" => features.OnsetsPerSecond,
            "bpm" => features.Bpm,
            // Inverse of the log crest factor: lower crest (more compression) gives a higher value.
            "crestInverse" => features.CrestFactor > 1f && (float)Math.Log10(features.CrestFactor) > 0f
                ? 1f / (float)Math.Log10(features.CrestFactor)
                : 1f,
            "bassRatio" => features.BassRatio,
            _ => (float?)null,
        };
    }

    /// <summary>
    /// Linear bounded normalisation onto the [0, 1] range. Returns <c>0</c> when the
    /// bounds are degenerate so a misconfigured model never produces a NaN.
    /// </summary>
    public static float Normalize(float value, float min, float max)
    {
        if (max <= min)
        {
            return 0f;
        }

        return Math.Clamp((value - min) / (max - min), 0f, 1f);
    }

    /// <summary>
    /// Pick the <see cref="AudioAnalysisBpmFloorEntry.Floor"/> of the entry with the highest
    /// <see cref="AudioAnalysisBpmFloorEntry.MinBpm"/> the track's BPM clears. Returns
    /// <c>0</c> when no entries match.
    /// </summary>
    public static float ResolveBpmFloor(float bpm, IReadOnlyList<AudioAnalysisBpmFloorEntry>? floors)
    {
        if (bpm <= 0f || floors is null || floors.Count == 0)
        {
            return 0f;
        }

        float floor = 0f;
        float highestThreshold = float.NegativeInfinity;
        foreach (var entry in floors)
        {
            // A BPM exactly equal to MinBpm counts as clearing that entry.
            if (bpm < entry.MinBpm)
            {
                continue;
            }
            // On tied thresholds the first entry in list order is kept.
            if (entry.MinBpm > highestThreshold)
            {
                highestThreshold = entry.MinBpm;
                floor = entry.Floor;
            }
        }

        return floor;
    }

    /// <summary>
    /// Pick the <see cref="AudioAnalysisBpmCeilingEntry.Ceiling"/> of the entry with the lowest
    /// <see cref="AudioAnalysisBpmCeilingEntry.MaxBpm"/> the track's BPM is still below.
    /// Returns <c>0</c> when no entries match.
    /// </summary>
    public static float ResolveBpmCeiling(float bpm, IReadOnlyList<AudioAnalysisBpmCeilingEntry>? ceilings)
    {
        if (bpm <= 0f || ceilings is null || ceilings.Count == 0)
        {
            return 0f;
        }

        float ceiling = 0f;
        float lowestThreshold = float.PositiveInfinity;
        foreach (var entry in ceilings)
        {
            // MaxBpm is exclusive: a BPM equal to it does not match.
            if (bpm >= entry.MaxBpm)
            {
                continue;
            }
            if (entry.MaxBpm < lowestThreshold)
            {
                lowestThreshold = entry.MaxBpm;
                ceiling = entry.Ceiling;
            }
        }

        return ceiling;
    }
}
