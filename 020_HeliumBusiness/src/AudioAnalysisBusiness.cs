/*
 * Runs audio analysis for one track on a thread-pool thread and writes the chosen results back.
 * SaveResultAsync stores each value through the track view business, mirrors BPM and key on the
 * in-memory track, and enqueues one pending job per value; each value can be turned off by its
 * skip flag.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Helium.App.Models;
using Helium.App.Models.Interfaces;
using Helium.App.Models.Types;
using Helium.Audio.Analysis;
using Helium.Business.Interfaces;

namespace Helium.Business;

public class AudioAnalysisBusiness : IAudioAnalysisBusiness
{
    private ITrackViewBusiness _trackViewBusiness;
    private IPendingJobQueue _pendingJobQueue;
    private IAudioAnalysisRunner _analysisRunner;

    public AudioAnalysisBusiness(ITrackViewBusiness trackViewBusiness, IPendingJobQueue pendingJobQueue, IAudioAnalysisRunner analysisRunner)
    {
        _trackViewBusiness = trackViewBusiness;
        _pendingJobQueue = pendingJobQueue;
        _analysisRunner = analysisRunner;
    }

    public async Task<AudioAnalysisResult?> AnalyzeAsync(HeliumTrack track, CancellationToken token)
    {
        // By default temperature is measured but the key is not.
        return await AnalyzeAsync(track, token, true, false).ConfigureAwait(true);
    }

    public async Task<AudioAnalysisResult?> AnalyzeAsync(HeliumTrack track, CancellationToken token, bool needsTemperature, bool needsKey)
    {
        if (string.IsNullOrEmpty(track.FullFilename))
        {
            // A track without a file name yields null and the analyzer is not run.
            return null;
        }

        // Zero or negative BPM values are passed as 0.
        float existingBpm = track.Bpm > 0 ? track.Bpm : 0f;

        // The analyzer call is synchronous, so it runs through Task.Run; the token can stop it
        // before it starts and is also passed to the runner.
        return await Task.Run(() => _analysisRunner.Analyze(track.FullFilename, token, existingBpm, needsTemperature, needsKey), token).ConfigureAwait(true);
    }

    public async Task SaveResultAsync(HeliumTrack track, AudioAnalysisResult result, bool skipBpm = false, bool skipTemperature = false, bool skipKey = true)
    {
        if (!skipBpm && result.Bpm > 0)
        {
            // The stored BPM is rounded to an integer, so 127.6 becomes 128, while the in-memory
            // track and the tag job keep 127.6.
            await _trackViewBusiness.UpdateBpmForTrack(track, (int)Math.Round(result.Bpm)).ConfigureAwait(true);
            track.Bpm = result.Bpm;
            // The play counter in the tag job is 0 when the global setting says not to write it to
            // tags.
            _pendingJobQueue.EnqueueJobItem(PendingJobTypes.BpmUpdateInTags, track, result.Bpm, track.FullFilename, string.Empty, string.Empty, HeliumGlobal.Instance.DoNotSavePcntToTags ? 0 : track.PlayCounter);
        }

        if (!skipTemperature)
        {
            // Temperature is saved without a value check, unlike BPM and key.
            await _trackViewBusiness.UpdateTemperatureForTrack(track, result.Temperature).ConfigureAwait(true);
            _pendingJobQueue.EnqueueJobItem(PendingJobTypes.TemperatureUpdateInDatabase, track, result.Temperature, track.FullFilename, string.Empty, string.Empty, 0);
        }

        if (!skipKey && !string.IsNullOrEmpty(result.Key))
        {
            await _trackViewBusiness.UpdateInitialKeyForTrack(track, result.Key).ConfigureAwait(true);
            track.InitialKey = result.Key;
            _pendingJobQueue.EnqueueJobItemString(PendingJobTypes.KeyUpdateInDatabase, track, result.Key, track.FullFilename, string.Empty, string.Empty);
        }
    }
}
