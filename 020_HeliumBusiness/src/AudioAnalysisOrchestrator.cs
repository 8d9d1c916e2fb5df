/*
 * Runs background audio analysis for many tracks with a small pool of worker tasks fed from two
 * bounded channels, one for high-priority requests and one for the rest. Each request is keyed by
 * the track's DetailId in a shared status map that callers and workers both update. That map
 * decides whether a track is skipped as completed, and it drives the progress counts. StartAsync
 * loads the map from a JSON file next to the database before the workers start. StopAsync cancels
 * and awaits the workers before saving the map back, so nothing changes it during the save.
 * Analysis and saving are handed to the audio analysis business.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.Business;

public sealed class AudioAnalysisOrchestrator : IAudioAnalysisOrchestrator, IDisposable
{
    private readonly IAudioAnalysisBusiness _analysisBusiness;
    private readonly IConnectionData _connectionData;
    private readonly IImLog _log;

    private readonly Channel<AudioAnalysisRequest> _priorityChannel;
    private readonly Channel<AudioAnalysisRequest> _normalChannel;
    /// <summary>
    /// Status per DetailId for this session and earlier ones; entries are overwritten but never
    /// removed.
    /// </summary>
    private readonly ConcurrentDictionary<long, AnalysisStatus> _sessionState;

    /// <summary>
    /// Replaced by StopAsync after each stop so that StartAsync can run again.
    /// </summary>
    private CancellationTokenSource _cts;
    /// <summary>
    /// Volatile because workers read it while PauseResume flips it from another thread.
    /// </summary>
    private volatile bool _isPaused;
    private readonly List<Task> _workerTasks;
    private bool _started;

    public AudioAnalysisOrchestrator(IAudioAnalysisBusiness analysisBusiness, IConnectionData connectionData, IImLog log)
    {
        _analysisBusiness = analysisBusiness;
        _connectionData = connectionData;
        _log = log;

        // Capacity 1000 with DropOldest: a write to a full channel discards the oldest waiting
        // request instead of failing. Several workers read and several callers write, so both
        // single-reader and single-writer flags are off.
        _priorityChannel = Channel.CreateBounded<AudioAnalysisRequest>(new BoundedChannelOptions(1000)
        {
            FullMode = BoundedChannelFullMode.DropOldest,
            SingleReader = false,
            SingleWriter = false
        });

        // Same policy, with room for 100000 requests for library-wide enqueuing.
        _normalChannel = Channel.CreateBounded<AudioAnalysisRequest>(new BoundedChannelOptions(100000)
        {
            FullMode = BoundedChannelFullMode.DropOldest,
            SingleReader = false,
            SingleWriter = false
        });

        _sessionState = new ConcurrentDictionary<long, AnalysisStatus>();
        _cts = new CancellationTokenSource();
        _workerTasks = new List<Task>();
    }

    public Action<int, int>? OnProgress { get; set; }

    public bool IsRunning => _started && !_cts.IsCancellationRequested;

    /// <summary>
    /// Counts queued and running tracks from the status map, not the items left in the channels.
    /// </summary>
    public int PendingCount => _sessionState.Count(kv => kv.Value is AnalysisStatus.Pending or AnalysisStatus.InProgress);

    public async Task StartAsync(CancellationToken token)
    {
        if (_started)
        {
            return;
        }

        _started = true;

        await LoadSessionStateAsync().ConfigureAwait(true);

        // Half the processor count, kept within 1 to 4: 2 cores give 1 worker, 6 give 3, 16 give
        // 4, and a single core still gets 1.
        int workerCount = Math.Clamp(Environment.ProcessorCount / 2, 1, 4);

        _log.Debug($"AudioAnalysisOrchestrator: starting {workerCount} workers");

        // Linked so that either StopAsync or the caller's token stops the workers.
        var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token, token);

        for (int i = 0; i < workerCount; i++)
        {
            _workerTasks.Add(Task.Run(() => WorkerLoopAsync(linkedCts.Token), linkedCts.Token));
        }
    }

    public async Task StopAsync()
    {
        if (!_started)
        {
            return;
        }

        // The worker loops catch cancellation and end on their own; waiting for them keeps the
        // save below from racing their status writes.
        await _cts.CancelAsync().ConfigureAwait(true);

        await Task.WhenAll(_workerTasks).ConfigureAwait(false);

        _workerTasks.Clear();
        _cts.Dispose();
        // A fresh source gives a later StartAsync an uncancelled token, so IsRunning can become
        // true again.
        _cts = new CancellationTokenSource();

        await SaveSessionStateAsync().ConfigureAwait(true);

        _started = false;

        _log.Debug("AudioAnalysisOrchestrator: stopped");
    }

    public void EnqueueTrack(HeliumTrack track, bool highPriority = false)
    {
        if (track.DetailId <= 0 || string.IsNullOrEmpty(track.FullFilename))
        {
            return;
        }

        long key = track.DetailId;

        // Already done in this session
        if (_sessionState.TryGetValue(key, out var existing) && existing == AnalysisStatus.Completed)
        {
            return;
        }

        // Overwrites Failed, InProgress or Pending with Pending, so enqueuing a failed track again
        // retries it; a duplicate request may be queued, but a worker skips it once the track is
        // completed.
        _sessionState[key] = AnalysisStatus.Pending;

        var request = new AudioAnalysisRequest(
            key,
            track.FullFilename,
            highPriority,
            track.Bpm > 0 ? track.Bpm : 0f,
            track.InitialKey ?? "");

        if (highPriority)
        {
            _priorityChannel.Writer.TryWrite(request);
        }
        else
        {
            _normalChannel.Writer.TryWrite(request);
        }
    }

    public void EnqueueLibrary(IEnumerable<HeliumTrack> tracks)
    {
        foreach (var track in tracks)
        {
            // Every track goes to the normal channel, so tracks enqueued singly with high priority
            // are picked first.
            EnqueueTrack(track, false);
        }
    }

    public void PauseResume()
    {
        // Workers check this flag only between requests, so a running analysis finishes first;
        // paused workers check again every 500 ms.
        _isPaused = !_isPaused;
    }

    private async Task WorkerLoopAsync(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            if (_isPaused)
            {
                try
                {
                    await Task.Delay(500, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }

                continue;
            }

            AudioAnalysisRequest? request = null;

            // Try to read from priority channel first (non-blocking)
            if (!_priorityChannel.Reader.TryRead(out request))
            {
                // Try normal channel
                if (!_normalChannel.Reader.TryRead(out request))
                {
                    // Both channels empty, wait for items on either channel
                    var priorityWait = _priorityChannel.Reader.WaitToReadAsync(token).AsTask();
                    var normalWait = _normalChannel.Reader.WaitToReadAsync(token).AsTask();

                    // After a wake-up the loop starts over, so the priority channel is checked
                    // first again; with several workers another one may take the item, and this
                    // worker then waits again.
                    await Task.WhenAny(priorityWait, normalWait).ConfigureAwait(false);

                    continue;
                }
            }

            if (request is not null)
            {
                await ProcessRequestAsync(request, token).ConfigureAwait(false);
            }
        }
    }

    private async Task ProcessRequestAsync(AudioAnalysisRequest request, CancellationToken token)
    {
        long key = request.TrackId;

        // A duplicate request for a track that was finished in the meantime is dropped here.
        if (_sessionState.TryGetValue(key, out var existingStatus) && existingStatus == AnalysisStatus.Completed)
        {
            return;
        }

        _sessionState[key] = AnalysisStatus.InProgress;

        try
        {
            string path = System.IO.Path.GetDirectoryName(request.FilePath) ?? string.Empty;
            string filename = System.IO.Path.GetFileName(request.FilePath);

            // The key is measured and saved only when the track had none; BPM and temperature are
            // always requested.
            bool needsKey = string.IsNullOrEmpty(request.ExistingKey);

            // Path and filename are split back out of the request's full path for the track object
            // passed to the analysis business.
            var fakeTrack = new HeliumTrack
            {
                DetailId = (int)key,
                Path = path,
                Filename = filename,
                Bpm = request.ExistingBpm,
                InitialKey = request.ExistingKey
            };

            var result = await _analysisBusiness.AnalyzeAsync(fakeTrack, token, needsTemperature: true, needsKey: needsKey).ConfigureAwait(false);

            if (result is null)
            {
                _sessionState[key] = AnalysisStatus.Failed;
                return;
            }

            // skipKey mirrors needsKey, so an existing key is never overwritten; temperature uses
            // the default flag and is saved.
            await _analysisBusiness.SaveResultAsync(fakeTrack, result, skipBpm: false, skipKey: !needsKey).ConfigureAwait(false);

            _sessionState[key] = AnalysisStatus.Completed;

            // Progress is reported only for completed tracks, never for failures.
            NotifyProgress();
        }
        catch (OperationCanceledException)
        {
            // A cancelled track goes back to Pending, so it is saved as pending and runs again
            // when it is enqueued after the next start.
            _sessionState[key] = AnalysisStatus.Pending;
        }
        catch (Exception ex)
        {
            _log.Warning($"AudioAnalysisOrchestrator: error processing {request.FilePath}: {ex.Message}");
            _sessionState[key] = AnalysisStatus.Failed;
        }
    }

    private void NotifyProgress()
    {
        if (OnProgress is null)
        {
            return;
        }

        try
        {
            // Totals include failed entries and entries loaded from earlier sessions: 10 entries
            // with 7 completed report (7, 10).
            int done = _sessionState.Count(kv => kv.Value == AnalysisStatus.Completed);
            int total = _sessionState.Count;

            // Runs on a worker thread; a throwing handler is logged here, so it cannot make the
            // caller mark the finished track as failed.
            OnProgress(done, total);
        }
        catch (Exception ex)
        {
            _log.Warning($"AudioAnalysisOrchestrator: error notifying progress: {ex.Message}");
        }
    }

    private string SessionFilePath
    {
        get
        {
            // The session file sits next to the database file; with no database file name it goes
            // to the temp folder.
            var filename = _connectionData.Filename;

            if (string.IsNullOrEmpty(filename))
            {
                return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "helium_analysis_session.json");
            }

            return System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(filename) ?? System.IO.Path.GetTempPath(),
                "helium_analysis_session.json");
        }
    }

    private async Task LoadSessionStateAsync()
    {
        // Any read or parse error is logged, and the orchestrator starts with whatever state it
        // already held.
        try
        {
            string path = SessionFilePath;

            if (!System.IO.File.Exists(path))
            {
                return;
            }

            string json = await System.IO.File.ReadAllTextAsync(path).ConfigureAwait(false);
            var loaded = JsonSerializer.Deserialize<Dictionary<long, AnalysisStatus>>(json);

            if (loaded is null)
            {
                return;
            }

            // Loaded entries overwrite entries for the same track that were enqueued before
            // StartAsync.
            foreach (var kv in loaded)
            {
                // Re-pend InProgress items from a previous session
                var status = kv.Value == AnalysisStatus.InProgress ? AnalysisStatus.Pending : kv.Value;
                _sessionState[kv.Key] = status;
            }

            _log.Debug($"AudioAnalysisOrchestrator: loaded {_sessionState.Count} session entries");
        }
        catch (Exception ex)
        {
            _log.Warning($"AudioAnalysisOrchestrator: could not load session state: {ex.Message}");
        }
    }

    private async Task SaveSessionStateAsync()
    {
        try
        {
            // A plain snapshot is taken first so serialization never walks the live concurrent
            // map.
            var dict = new Dictionary<long, AnalysisStatus>(_sessionState);

            string json = JsonSerializer.Serialize(dict);

            await System.IO.File.WriteAllTextAsync(SessionFilePath, json).ConfigureAwait(false);

            _log.Debug($"AudioAnalysisOrchestrator: saved {dict.Count} session entries");
        }
        catch (Exception ex)
        {
            _log.Warning($"AudioAnalysisOrchestrator: could not save session state: {ex.Message}");
        }
    }

    public void Dispose()
    {
        // Only cancels the workers; unlike StopAsync, it neither waits for them nor saves the
        // session state.
        _cts.Cancel();
        _cts.Dispose();
    }
}
