using Helium.Audio.Analysis;

namespace Helium.App.Models.Interfaces
{
    /// <summary>
    /// Abstracts the audio-analysis step so consumers can run analysis work
    /// through a single contract.
    /// </summary>
    public interface IAudioAnalysisRunner
    {
        /// <summary>
        /// Runs the audio-analysis pipeline on the supplied file and returns
        /// the results. Cancellation-aware.
        /// </summary>
        AudioAnalysisResult Analyze(string filename, CancellationToken token, float existingBpm = 0f);

        /// <summary>
        /// Overload that lets callers request the temperature and/or key pass
        /// only when needed.
        /// </summary>
        AudioAnalysisResult Analyze(string filename, CancellationToken token,
                                    float existingBpm, bool needsTemperature, bool needsKey);
    }
}
