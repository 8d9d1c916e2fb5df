using System;
using System.Collections.Generic;
using Helium.Audio.Analysis;

namespace Helium.Audio.Analysis.Tests;

/// <summary>
/// The 1-10 energy score, as the analysers compute it from a track's features and the factory model.
/// </summary>
public class AudioFeatureScorerTests
{
    // Crest factor whose inverse log (1.45) sits mid-way in the factory range 0.9..2.0.
    private static readonly float MidCrest = (float)Math.Pow(10, 1 / 1.45);

    // Every feature at the middle of the factory model's bounds.
    private static AudioFeatures MidTrack(float bpm) =>
        new(LoudnessDb: -30f, Centroid: 2150f, CentroidStd: 300f, Flux: 1.05f, OnsetsPerSecond: 0.9f,
            Bpm: bpm, CrestFactor: MidCrest, SubRatio: 0.1f, BassRatio: 0.35f, KickRatio: 0.2f);

    // Every feature (but BPM) below the factory model's bounds.
    private static AudioFeatures QuietTrack(float bpm) =>
        new(LoudnessDb: -60f, Centroid: 500f, CentroidStd: 50f, Flux: 0.05f, OnsetsPerSecond: 0.1f,
            Bpm: bpm, CrestFactor: 20f, SubRatio: 0.01f, BassRatio: 0.05f, KickRatio: 0.01f);

    // Every feature (but BPM) above the factory model's bounds.
    private static AudioFeatures LoudTrack(float bpm) =>
        new(LoudnessDb: -5f, Centroid: 5000f, CentroidStd: 900f, Flux: 3f, OnsetsPerSecond: 2.5f,
            Bpm: bpm, CrestFactor: 2f, SubRatio: 0.3f, BassRatio: 0.8f, KickRatio: 0.4f);

    private static AudioAnalysisModel LoudnessOnlyModel(float intercept,
        IReadOnlyList<AudioAnalysisBpmFloorEntry> floors, IReadOnlyList<AudioAnalysisBpmCeilingEntry> ceilings) =>
        new(1, DateTime.UtcNow, null,
            new Dictionary<string, AudioAnalysisFeatureCoeff> { ["loudnessDb"] = new(min: -45f, max: -15f, weight: 1f) },
            intercept, floors, ceilings);

    [Fact]
    public void Score_TypicalTrackAgainstFactoryModel_GivesMidScale()
    {
        var score = AudioFeatureScorer.Score(MidTrack(122.5f), AudioAnalysisModelLoader.LoadFactory());

        Assert.Equal(5.5, score, 2);
    }

    [Theory]
    [InlineData("quiet", 0f, 1f)]       // no BPM: no floor, bottom of the scale
    [InlineData("quiet", 118f, 4f)]     // MinBpm 118 is inclusive
    [InlineData("quiet", 150f, 6f)]     // the highest floor the BPM clears wins
    [InlineData("loud", 75f, 4f)]       // the lowest ceiling the BPM is under wins
    [InlineData("loud", 80f, 6f)]       // MaxBpm 80 is exclusive, so the 100 ceiling applies
    [InlineData("loud", 100f, 9.36f)]   // at 100 no ceiling applies
    [InlineData("loud", 200f, 10f)]     // values past the bounds normalise to 1
    public void Score_FactoryModel_AppliesBpmFloorAndCeiling(string level, float bpm, float expected)
    {
        var features = level == "quiet" ? QuietTrack(bpm) : LoudTrack(bpm);

        var score = AudioFeatureScorer.Score(features, AudioAnalysisModelLoader.LoadFactory());

        Assert.Equal(expected, score, 2);
    }

    [Theory]
    [InlineData(0.8f, null, null, 10f)]     // intercept lifts the average above 1
    [InlineData(-0.8f, null, null, 1f)]     // intercept drops it below 0
    [InlineData(0f, 12f, null, 10f)]        // a floor above the scale
    [InlineData(0f, null, 0.5f, 1f)]        // a ceiling below the scale
    public void Score_ClampsToOneToTen(float intercept, float? floor, float? ceiling, float expected)
    {
        var model = LoudnessOnlyModel(intercept,
            floor.HasValue ? new[] { new AudioAnalysisBpmFloorEntry(0f, floor.Value) } : null,
            ceiling.HasValue ? new[] { new AudioAnalysisBpmCeilingEntry(300f, ceiling.Value) } : null);

        var score = AudioFeatureScorer.Score(MidTrack(120f), model);

        Assert.Equal(expected, score, 2);
    }

    [Fact]
    public void Score_SkipsUnknownAndUnweightedFeatures()
    {
        var model = new AudioAnalysisModel(1, DateTime.UtcNow, null,
            new Dictionary<string, AudioAnalysisFeatureCoeff>
            {
                ["loudnessDb"] = new(min: -45f, max: -15f, weight: 1f),
                ["centroid"] = new(min: 0f, max: 1000f, weight: 0f),
                ["danceability"] = new(min: 0f, max: 1f, weight: 1f),
            },
            0f, null, null);

        // Only loudness (0.5) counts: 1 + 0.5 * 9.
        Assert.Equal(5.5, AudioFeatureScorer.Score(MidTrack(120f), model), 2);
    }

    [Fact]
    public void Score_EmptyFeatureBundle_IsZero()
    {
        Assert.Equal(0f, AudioFeatureScorer.Score(default, AudioAnalysisModelLoader.LoadFactory()));
    }
}
