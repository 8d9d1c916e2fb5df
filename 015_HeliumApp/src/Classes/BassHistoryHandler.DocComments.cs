/*
 * Records one play of a track per playback cycle: Submit sets a guard flag at once, then posts the
 * play to history on a background task and publishes two events carrying the play counter that the
 * post returns. Reset clears the guard so the next track can be submitted. Failures inside the
 * task are only logged, and the flag stays set.
 */
using System;
using Helium.Abstractions.Interfaces;
using Helium.App.Dal.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.Business;
using Helium.Core.Utils;

namespace Helium.App.Classes
{
    /// <summary>
    /// <para>Description:</para>
    /// <para>Handles submission of tracks to play history.</para>
    /// </summary>
    public class BassHistoryHandler : IBassHistoryHandler
    {
        private readonly IConnectionProps _connectionProps;
        private readonly IFromGenerator _fromGenerator;
        private readonly IHeliumTracksCache _tracksCache;
        private readonly IEventAggregator _eventAggregator;

        private static IImLog Log => ServiceLocator.Instance.Log;

        public BassHistoryHandler(IConnectionProps connectionProps, IFromGenerator fromGenerator, IHeliumTracksCache tracksCache, 
            IEventAggregator eventAggregator)
        {
            _connectionProps = connectionProps;
            _fromGenerator = fromGenerator;
            _tracksCache = tracksCache;
            _eventAggregator = eventAggregator;
        }

        public bool SubmittedToHistory { get; private set; }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Submits the current track to play history (async).</para>
        /// </summary>
        public void Submit(int detailId)
        {
            // A repeated call before Reset and any id of zero or below do nothing; for example,
            // Submit(42) called twice posts once.
            if (SubmittedToHistory || detailId <= 0)
                return;

            // Set before the task starts, so a second call made while the post is still running is
            // rejected too.
            SubmittedToHistory = true;

            // Taken on the calling thread, so both the history post and PlaycounterUpdatedEvent
            // carry the time of the call, not the time the task ran.
            var timestamp = DateTime.Now;

            // The caller does not wait. Inside the task, the tags event is published before
            // PlaycounterUpdatedEvent, and both only after the post completes.
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    var newPlayCounter = await GeneralBusiness
                        .GeneralBusinessFactory(_connectionProps, Log, _fromGenerator)
                                .PostToHistoryAsync(detailId, timestamp, _tracksCache);

                    // Publish an internal event to update the playcounter in the view model.
                    await _eventAggregator.PublishAsync(new UpdatePlaycounterOnTagsEvent
                    {
                        DetailId = detailId,
                        PlaycounterValue = newPlayCounter
                    });

                    // Publish that the play counter was updated.
                    await _eventAggregator.PublishAsync(new PlaycounterUpdatedEvent
                    {
                        DetailId = detailId,
                        Timestamp = timestamp,
                        PlaycounterValue = newPlayCounter
                    });
                }
                catch (Exception exception)
                {
                    // If the post throws, neither event is published.
                    Log.Warning($"Cannot SubmitToHistory: {exception.Message}");
                }
            });
        }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Resets the history handler state.</para>
        /// </summary>
        public void Reset()
        {
            SubmittedToHistory = false;
        }
    }
}
