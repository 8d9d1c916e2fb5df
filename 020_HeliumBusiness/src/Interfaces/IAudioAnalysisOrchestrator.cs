using Helium.App.Models.Types;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Helium.Business.Interfaces
{
    /// <summary>
    /// Orchestrates audio analysis jobs.
    /// </summary>
    public interface IAudioAnalysisOrchestrator
    {
        /// <summary>
        /// Start the background job runner that polls for queued jobs and processes them.
        /// Returns when cancellation is requested or the orchestrator is stopped.
        /// </summary>
        Task StartAsync(CancellationToken token);

        /// <summary>
        /// Stop the orchestrator (will cancel inflight jobs)
        /// </summary>
        Task StopAsync();

        /// <summary>
        /// High priority is meant to put the track ahead of tracks already waiting.
        /// </summary>
        void EnqueueTrack(HeliumTrack track, bool highPriority = false);
        void EnqueueLibrary(IEnumerable<HeliumTrack> tracks);

        /// <summary>
        /// Toggles between paused and running, so calling it twice restores the previous state.
        /// </summary>
        void PauseResume();

        bool IsRunning { get; }

        /// <summary>
        /// Number of queued jobs not yet processed.
        /// </summary>
        int PendingCount { get; }
        
    }
}
