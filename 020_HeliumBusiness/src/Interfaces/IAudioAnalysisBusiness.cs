/*
 * Declares cancellable track analysis producing an AudioAnalysisResult, and saving such a result
 * for its track.
 */
using Helium.App.Models.Types;
using System.Threading;
using System.Threading.Tasks;
using Helium.Audio.Analysis;

namespace Helium.Business.Interfaces
{
    public interface IAudioAnalysisBusiness
    {
        Task<AudioAnalysisResult> AnalyzeAsync(HeliumTrack track, CancellationToken token);
        Task<AudioAnalysisResult> AnalyzeAsync(HeliumTrack track, CancellationToken token, bool needsTemperature, bool needsKey);

        /// <summary>
        /// Defaults skip the key but not BPM or temperature.
        /// </summary>
        Task SaveResultAsync(HeliumTrack track, AudioAnalysisResult result, bool skipBpm = false, bool skipTemperature = false, bool skipKey = true);

    }
}
