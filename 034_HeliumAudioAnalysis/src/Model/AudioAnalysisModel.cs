using System;
using System.Collections.Generic;

namespace Helium.Audio.Analysis;

/// <summary>
/// Coefficient bundle that <see cref="AudioFeatureScorer"/> applies to an
/// <see cref="AudioFeatures"/> set: per-feature bounds and weights keyed by the names
/// <see cref="AudioFeatureScorer.ResolveFeatureValue"/> knows, an intercept added to the
/// averaged [0, 1] score, and the BPM floor / ceiling tables. Stored as JSON by
/// <see cref="AudioAnalysisModelLoader"/>.
/// </summary>
public sealed class AudioAnalysisModel
{
    /// <summary>
    /// Used when the model is read from JSON; the properties are then set one by one.
    /// </summary>
    public AudioAnalysisModel()
    {
    }

    public AudioAnalysisModel(
        int modelVersion,
        DateTime trainedAt,
        string? notes,
        IReadOnlyDictionary<string, AudioAnalysisFeatureCoeff> features,
        float intercept,
        IReadOnlyList<AudioAnalysisBpmFloorEntry>? bpmFloor,
        IReadOnlyList<AudioAnalysisBpmCeilingEntry>? bpmCeilings)
    {
        ModelVersion = modelVersion;
        TrainedAt = trainedAt;
        Notes = notes;
        Features = features;
        Intercept = intercept;
        BpmFloor = bpmFloor;
        BpmCeiling = bpmCeilings;
    }

    /// <summary>Version number; a retrained model takes the active one's plus one.</summary>
    public int ModelVersion { get; init; }

    /// <summary>When the model was fitted (UTC).</summary>
    public DateTime TrainedAt { get; init; }

    public string? Notes { get; init; }

    /// <summary>Coefficients keyed by feature name.</summary>
    public IReadOnlyDictionary<string, AudioAnalysisFeatureCoeff> Features { get; init; } =
        new Dictionary<string, AudioAnalysisFeatureCoeff>();

    /// <summary>Added to the weighted average before it is clamped to [0, 1].</summary>
    public float Intercept { get; init; }

    /// <summary>BPM floors; null or empty means none.</summary>
    public IReadOnlyList<AudioAnalysisBpmFloorEntry>? BpmFloor { get; init; }

    /// <summary>BPM ceilings; null or empty means none.</summary>
    public IReadOnlyList<AudioAnalysisBpmCeilingEntry>? BpmCeiling { get; init; }
}
