/*
 * Runs audio analysis for a list of tracks on a background task and records progress in a per-job
 * object that status calls can read at any time. Start checks and registers a job under a lock, so
 * only one job can be running at a time; older jobs stay in the dictionary and can still be
 * queried. RunAsync works through the tracks in order, saves the values it gets, and publishes one
 * UI event per saved value. After the loop it publishes a commit event and marks the job Completed
 * or Cancelled. Every counter and the job state live in AnalysisJob behind its own lock, so the
 * worker task and callers can use them at the same time.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Runs at most one background analysis job at a time. Results are saved through the analysis
/// business; successes are broadcast as events so the user interface refreshes.
/// </summary>
public sealed class McpAnalysisJobService : IMcpAnalysisJobService, IDisposable
{
    /// <summary>
    /// Limits how many failure entries a snapshot returns; FailedCount still reports the full
    /// number.
    /// </summary>
    private const int MaxReportedFailures = 50;

    private readonly IAudioAnalysisBusiness _analysisBusiness;
    private readonly IMcpUiNotifier _uiNotifier;
    private readonly IImLog _log;
    /// <summary>
    /// Holds every job started during this service's lifetime, keyed by its short id, so status and
    /// cancel requests also work for finished jobs.
    /// </summary>
    private readonly ConcurrentDictionary<string, AnalysisJob> _jobs = new();
    /// <summary>
    /// Makes the "is a job running?" check and the registration of the new job one atomic step, so
    /// two concurrent Start calls cannot both pass the check.
    /// </summary>
    private readonly object _startLock = new();

    /// <summary>
    /// The most recently started job, returned by GetStatus when no id is given and checked by
    /// Start to enforce the one-running-job rule.
    /// </summary>
    private AnalysisJob? _latest;

    public McpAnalysisJobService(
        IAudioAnalysisBusiness analysisBusiness,
        IMcpUiNotifier uiNotifier,
        IImLog log)
    {
        _analysisBusiness = analysisBusiness;
        _uiNotifier = uiNotifier;
        _log = log;
    }

    public McpAnalysisJobStatus Start(IReadOnlyList<HeliumTrack> tracks, McpAnalysisOptions options)
    {
        AnalysisJob job;
        lock (_startLock)
        {
            if (_latest is { IsRunning: true })
            {
                throw new InvalidOperationException(
                    $"Analysis job {_latest.Id} is still running. Wait for it or cancel it first.");
            }
            job = new AnalysisJob(tracks, options);
            _jobs[job.Id] = job;
            _latest = job;
            _log.Info($"[MCP] Analysis job {job.Id} started for {tracks.Count} track(s).");

            // The task is not awaited. If RunAsync throws anything it does not catch, the
            // continuation marks the job Failed with the innermost exception message. Finish does
            // nothing once the job has left Running, so this cannot overwrite a normal finish.
            _ = Task.Run(() => RunAsync(job))
                .ContinueWith(t => job.Finish(McpAnalysisJobState.Failed, t.Exception?.GetBaseException().Message),
                    TaskContinuationOptions.OnlyOnFaulted);
        }
        // The snapshot is taken outside the lock; AnalysisJob guards its own state.
        return job.Snapshot();
    }

    public McpAnalysisJobStatus? GetStatus(string jobId)
    {
        // A blank id means the latest job; otherwise the trimmed id is looked up, and an unknown
        // id gives null.
        AnalysisJob? job = string.IsNullOrWhiteSpace(jobId) ? _latest : _jobs.GetValueOrDefault(jobId.Trim());
        return job?.Snapshot();
    }

    public bool Cancel(string jobId)
    {
        // Returns false for an unknown id or a job that is no longer running, so cancelling a
        // finished job reports that nothing happened.
        if (!_jobs.TryGetValue(jobId.Trim(), out AnalysisJob? job)
            || !job.IsRunning)
        {
            return false;
        }
        // Cancellation is cooperative: RunAsync checks the token before each track and also passes
        // it to AnalyzeAsync, so the current track may still complete first.
        job.Cancellation.Cancel();
        return true;
    }

    public void Dispose()
    {
        // Only running jobs are signalled; finished jobs are left alone.
        foreach (AnalysisJob job in _jobs.Values.Where(j => j.IsRunning))
        {
            job.Cancellation.Cancel();
        }
    }

    private async Task RunAsync(AnalysisJob job)
    {
        CancellationToken token = job.Cancellation.Token;
        foreach (HeliumTrack track in job.Tracks)
        {
            if (token.IsCancellationRequested)
            {
                break;
            }

            // The options are checked again for each track, so a track that no longer needs work
            // is counted as skipped rather than analysed.
            bool needBpm = job.Options.NeedsBpm(track);
            bool needTemperature = job.Options.NeedsTemperature(track);
            bool needKey = job.Options.NeedsKey(track);
            if (!needBpm && !needTemperature && !needKey)
            {
                job.RecordSkipped();
                continue;
            }
            if (!File.Exists(track.FullFilename))
            {
                job.RecordFailure(track.DetailId, $"File not found: {track.FullFilename}");
                continue;
            }

            try
            {
                // Only the temperature and key flags are passed to the analysis; whether BPM is
                // kept is decided afterwards from needBpm.
                var result = await _analysisBusiness.AnalyzeAsync(track, token, needTemperature, needKey);
                if (result == null)
                {
                    // A null result caused by cancellation ends the run without recording a
                    // failure for that track.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                    job.RecordFailure(track.DetailId, "The file could not be analysed.");
                    continue;
                }

                // A value counts as usable only if it was requested and the result holds
                // something: BPM above 0, temperature above 0, or a non-blank key. For example, a
                // BPM of 0 with key "8B" saves only the key.
                bool saveBpm = needBpm && result.Bpm > 0;
                bool saveTemperature = needTemperature && result.Temperature > 0f;
                bool saveKey = needKey && !string.IsNullOrWhiteSpace(result.Key);
                if (!saveBpm && !saveTemperature && !saveKey)
                {
                    job.RecordFailure(track.DetailId, "Analysis returned no usable values.");
                    continue;
                }

                // Each of the last three arguments is the negation of its save flag, so it is true
                // for every value that must not be written.
                await _analysisBusiness.SaveResultAsync(track, result, !saveBpm, !saveTemperature, !saveKey);
                if (saveBpm)
                {
                    await _uiNotifier.PublishAsync(new BpmUpdatedEvent { DetailId = track.DetailId });
                }
                if (saveTemperature)
                {
                    await _uiNotifier.PublishAsync(new TemperatureUpdatedEvent { DetailId = track.DetailId });
                }
                if (saveKey)
                {
                    await _uiNotifier.PublishAsync(new InitialKeyUpdatedEvent { DetailId = track.DetailId });
                }
                // Counted only after the save and all notifications succeed; an IOException or
                // InvalidOperationException thrown earlier is recorded as a failure instead.
                job.RecordAnalysed(saveBpm, saveTemperature, saveKey);
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (IOException ex)
            {
                job.RecordFailure(track.DetailId, ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                job.RecordFailure(track.DetailId, ex.Message);
            }
        }

        McpAnalysisJobStatus snapshot = job.Snapshot();
        // The commit event is published only if at least one value was saved during the whole job.
        if (snapshot.BpmSet + snapshot.TemperatureSet + snapshot.KeySet > 0)
        {
            await _uiNotifier.PublishAsync(new CommitPendingJobsEvent());
        }

        // If cancellation was requested by this point, the job is marked Cancelled even when every
        // track was already processed.
        job.Finish(token.IsCancellationRequested ? McpAnalysisJobState.Cancelled : McpAnalysisJobState.Completed, null);
        McpAnalysisJobStatus finished = job.Snapshot();
        _log.Info($"[MCP] Analysis job {job.Id} {finished.State}: temperature {finished.TemperatureSet}, bpm {finished.BpmSet}, key {finished.KeySet}, " +
                  $"skipped {finished.Skipped}, failed {finished.FailedCount} ({finished.ElapsedSeconds} s).");
    }

    private sealed class AnalysisJob
    {
        private readonly object _sync = new();
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private readonly List<McpTagWriteFailure> _failures = [];
        private int _processed;
        private int _temperatureSet;
        private int _bpmSet;
        private int _keySet;
        private int _skipped;
        private McpAnalysisJobState _state = McpAnalysisJobState.Running;
        private string _message = string.Empty;

        public AnalysisJob(IReadOnlyList<HeliumTrack> tracks, McpAnalysisOptions options)
        {
            // The first 8 hex characters of a GUID in "N" format (32 hex digits, no hyphens).
            Id = Guid.NewGuid().ToString("N")[..8];
            Tracks = tracks;
            Options = options;
            Cancellation = new CancellationTokenSource();
        }

        public string Id { get; }
        public IReadOnlyList<HeliumTrack> Tracks { get; }
        public McpAnalysisOptions Options { get; }
        public CancellationTokenSource Cancellation { get; }
        public bool IsRunning
        {
            get
            {
                lock (_sync)
                {
                    return _state == McpAnalysisJobState.Running;
                }
            }
        }

        public void RecordSkipped()
        {
            lock (_sync)
            {
                _processed++;
                _skipped++;
            }
        }

        public void RecordAnalysed(bool bpmSet, bool temperatureSet, bool keySet)
        {
            lock (_sync)
            {
                _processed++;
                if (bpmSet)
                {
                    _bpmSet++;
                }
                if (temperatureSet)
                {
                    _temperatureSet++;
                }
                if (keySet)
                {
                    _keySet++;
                }
            }
        }

        public void RecordFailure(int trackId, string reason)
        {
            lock (_sync)
            {
                _processed++;
                _failures.Add(new McpTagWriteFailure(trackId, reason));
            }
        }

        public void Finish(McpAnalysisJobState state, string? message)
        {
            lock (_sync)
            {
                // The first Finish call wins; later calls, such as the fault continuation after a
                // normal end, are ignored.
                if (_state != McpAnalysisJobState.Running)
                {
                    return;
                }
                _state = state;
                _message = message ?? string.Empty;
                _stopwatch.Stop();
            }
        }

        public McpAnalysisJobStatus Snapshot()
        {
            lock (_sync)
            {
                // Builds a copy under the lock so all counts come from the same moment. For
                // example, with 120 failures, FailedCount is 120 and Failures holds the first 50.
                // ElapsedSeconds is truncated, so 12.9 s becomes 12.
                return new McpAnalysisJobStatus
                {
                    JobId = Id,
                    State = _state,
                    Total = Tracks.Count,
                    Processed = _processed,
                    TemperatureSet = _temperatureSet,
                    BpmSet = _bpmSet,
                    KeySet = _keySet,
                    Skipped = _skipped,
                    FailedCount = _failures.Count,
                    Failures = _failures.Take(MaxReportedFailures).ToList(),
                    ElapsedSeconds = (int)_stopwatch.Elapsed.TotalSeconds,
                    Message = _message
                };
            }
        }
    }
}
