/*
 * Records a played track in history once per track. Submit sets a flag, captures the play time
 * and, on a background task, posts the detail id through GeneralBusiness, then publishes a
 * tag-update event and a UI event carrying the returned play counter. Reset clears the flag so the
 * next track can be submitted.
 */
using System;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Dal.Interfaces;
using Helium.Business;
using Helium.Core.Utils;

namespace Helium.App.Classes
{
    /// <summary>
    /// Handles history posting when a track plays.
    /// </summary>
    public class BassHistoryHandler : IBassHistoryHandler
    {
        private readonly IConnectionProps _connectionProps;
        private readonly IFromGenerator _fromGenerator;
        private readonly IHeliumTracksCache _tracksCache;
        private readonly IEventAggregator _eventAggregator;

        public BassHistoryHandler(IConnectionProps connectionProps, IFromGenerator fromGenerator, IHeliumTracksCache tracksCache, IEventAggregator eventAggregator)
        {
            _connectionProps = connectionProps;
            _fromGenerator = fromGenerator;
            _tracksCache = tracksCache;
            _eventAggregator = eventAggregator;
        }

        private static IImLog Log => ServiceLocator.Instance.Log;

        public bool SubmittedToHistory { get; private set; }

        public void Submit(int detailId)
        {
            // Repeat calls are ignored until Reset; ids of zero or below return before the flag is
            // set, so a later call with a valid id still submits.
            if (SubmittedToHistory)
                return;

            if (detailId <= 0)
                return;

            // Set before the background work, so a post that throws is not retried for this track.
            SubmittedToHistory = true;

            // Captured on the caller's thread before the task starts, so the history post and the
            // UI event carry the same play moment.
            var playtimestamp = DateTime.Now;

            // Not awaited; Submit returns immediately and any failure surfaces only in the log.
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    var newPlayCounter = await GeneralBusiness.GeneralBusinessFactory(
                        _connectionProps, Log, _fromGenerator).PostToHistoryAsync(detailId,
                        playtimestamp, _tracksCache);

                    // Broadcast playcounter update so it can be written to file tags
                    // (which should only happen after history submission for safety)
                    await _eventAggregator.PublishAsync(new UpdatePlaycounterOnTagsEvent
                    {
                        DetailId = detailId,
                        PlaycounterValue = newPlayCounter
                    });

                    // Also broadcast to update UI
                    await _eventAggregator.PublishAsync(new PlaycounterUpdatedEvent
                    {
                        DetailId = detailId,
                        Timestamp = playtimestamp,
                        PlaycounterValue = newPlayCounter
                    });
                }
                catch (Exception ex)
                {
                    // An exception from the post skips both events, so tags and UI keep the old
                    // counter.
                    Log.Warning("Cannot SubmitToHistory: " + ex.Message);
                }
            });
        }

        public void Reset()
        {
            SubmittedToHistory = false;
        }
    }
}
