/*
 * Exposes the static audio analysis service through the analysis runner interface. Both overloads
 * forward their arguments unchanged, and the short one keeps the service's defaults of temperature
 * on and key off.
 */
using System.Threading;
using Helium.App.Models.Interfaces;
using Helium.Audio.Analysis;

namespace Helium.App.Helpers
{
    public sealed class AudioAnalysisServiceRunner : IAudioAnalysisRunner
    {
        public AudioAnalysisResult? Analyze(string filename, CancellationToken token, float existingBpm = 0f)
        {
            return AudioAnalysisService.Analyze(filename, token, existingBpm);
        }

        public AudioAnalysisResult? Analyze(
            string filename,
            CancellationToken token,
            float existingBpm,
            bool needsTemperature,
            bool needsKey)
        {
            return AudioAnalysisService.Analyze(filename, token, existingBpm, needsTemperature, needsKey);
        }
    }
}
