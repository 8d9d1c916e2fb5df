using System;
using System.Collections.Generic;
using System.IO;
using Helium.Audio.Analysis;

namespace Helium.Audio.Analysis.Tests;

/// <summary>
/// The active model: factory by default, a saved user model while its file exists, factory again after a reset.
/// The loader is static, so every test that touches it lives in this one class (run one after another).
/// </summary>
public class AudioAnalysisModelLoaderTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "he-aa-" + Guid.NewGuid().ToString("N"));

    public AudioAnalysisModelLoaderTests()
    {
        Directory.CreateDirectory(_folder);
        AudioAnalysisModelLoader.UserModelPathResolver = () => _folder;
    }

    public void Dispose()
    {
        AudioAnalysisModelLoader.UserModelPathResolver = null;
        Directory.Delete(_folder, true);
    }

    private static AudioAnalysisModel UserModel() =>
        new(modelVersion: AudioAnalysisModelLoader.Current.ModelVersion + 1,
            trainedAt: new DateTime(2026, 3, 1, 0, 0, 0, DateTimeKind.Utc),
            notes: "test",
            features: new Dictionary<string, AudioAnalysisFeatureCoeff> { ["loudnessDb"] = new(min: -40f, max: -20f, weight: 1f) },
            intercept: 0.1f,
            bpmFloor: null,
            bpmCeilings: null);

    private static readonly AudioFeatures Track = new(-25f, 2000f, 300f, 1f, 1f, 120f, 4f, 0.1f, 0.3f, 0.2f);

    [Fact]
    public void SavedUserModel_ReplacesFactory_AndIsReadBackAfterRestart()
    {
        Assert.False(AudioAnalysisModelLoader.IsUserModelActive);
        Assert.Equal(AudioAnalysisModelLoader.LoadFactory().ModelVersion, AudioAnalysisModelLoader.Current.ModelVersion);

        AudioAnalysisModelLoader.SaveUserModel(UserModel());
        // A new resolver drops the cached model, as a restart would: the model comes from the file.
        AudioAnalysisModelLoader.UserModelPathResolver = () => _folder;

        Assert.True(AudioAnalysisModelLoader.IsUserModelActive);
        Assert.Equal(2, AudioAnalysisModelLoader.Current.ModelVersion);
        // Loudness -25 normalises to 0.75, plus intercept 0.1: 1 + 0.85 * 9.
        Assert.Equal(8.65, AudioFeatureScorer.Score(Track, AudioAnalysisModelLoader.Current), 2);
    }

    [Fact]
    public void ResetToFactory_DeletesUserModel()
    {
        AudioAnalysisModelLoader.SaveUserModel(UserModel());

        AudioAnalysisModelLoader.ResetToFactory();
        AudioAnalysisModelLoader.UserModelPathResolver = () => _folder;

        Assert.False(AudioAnalysisModelLoader.IsUserModelActive);
        Assert.Equal(1, AudioAnalysisModelLoader.Current.ModelVersion);
        Assert.Empty(Directory.GetFiles(_folder));
    }
}
