/*
 * Extracts audio features from a file and, when asked, scores them into a temperature using the
 * currently loaded analysis model. The short overload asks for temperature but not key. The long
 * overload passes its flags straight to the extractor.
 */
using System.Threading;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.Audio.Analysis;

namespace Helium.App.Helpers
{
    public static class AudioAnalysisService
    {
        private static IImLog Log => ServiceLocator.Instance.Log;

        public static AudioAnalysisResult? Analyze(string filename, CancellationToken token, float existingBpm = 0f)
        {
            return Analyze(filename, token, existingBpm, needsTemperature: true, needsKey: false);
        }

        public static AudioAnalysisResult? Analyze(
            string filename,
            CancellationToken token,
            float existingBpm,
            bool needsTemperature,
            bool needsKey)
        {
            var (features, key, bpm) = AudioFeatureExtractor.Extract(filename, token, existingBpm, needsTemperature, needsKey);

            // Cancellation is checked only after extraction, so a cancelled run gives null even
            // when extraction finished.
            if (token.IsCancellationRequested)
            {
                return null;
            }

            if (!needsTemperature || !features.HasValue)
            {
                // Without temperature or without features, only the extractor's bpm and key are
                // kept, and temperature, loudness and centroid are zero.
                return new AudioAnalysisResult(bpm, 0f, 0f, 0f, key);
            }

            var f = features.Value;
            var model = AudioAnalysisModelLoader.Current;
            var temperature = AudioFeatureScorer.Score(f, model);

            Log.Debug($"[AudioAnalysis] → Temperature={temperature:F2}  (model v{model.ModelVersion})");

            // Here the bpm comes from the features, not from the extractor's separate bpm value.
            return new AudioAnalysisResult(
                f.Bpm,
                temperature,
                f.LoudnessDb,
                f.Centroid,
                key);
        }

        public static AudioFeatures? ExtractFeatures(string filename, CancellationToken token, float existingBpm = 0f)
        {
            return AudioFeatureExtractor.Extract(filename, token, existingBpm);
        }
    }
}
