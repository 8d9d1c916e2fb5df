using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.V4.Settings;
using Helium.Api.Models.ViewModels;
using Helium.Api.Utils;

namespace Helium.Api.Logic.Services
{
    /// <summary>
    /// Implementation of the <see cref="IAutoEnqueueService"/> using the platform's <see cref="IAutoEnqueue"/> service.
    /// </summary>
    /// <seealso cref="Helium.Api.Models.Interfaces.Services.IAutoEnqueueService" />
    public class AutoEnqueueService : IAutoEnqueueService
    {
        private IAutoEnqueue _autoEnqueue;
        private IPlaylistService _playlistService;
        private ITrackService _trackService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoEnqueueService"/> class.
        /// </summary>
        /// <param name="autoEnqueue">The auto enqueue.</param>
        public AutoEnqueueService(IAutoEnqueue autoEnqueue, IPlaylistService playlistService, ITrackService trackService)
        {
            _autoEnqueue = autoEnqueue;
            _playlistService = playlistService;
            _trackService = trackService;
        }

        /// <summary>
        /// Tops up the current play queue with auto-enqueued tracks until the play queue contains the requested amount of tracks and does not have more than the
        /// requested amount of previously played tracks in the list.
        /// </summary>
        /// <param name="request">The top up queue request.</param>
        /// <returns>
        /// The list of tracks which were added to the play queue.
        /// </returns>
        public async Task<IEnumerable<TrackViewModel>> TopUpQueue(TopUpQueueRequest request)
        {
            // If the request is not enabled, return an empty list as we don't actually do anything.
            if (!request.IsEnabled)
            {
                return Array.Empty<TrackViewModel>();
            }

            // The user id comes from the ambient request context rather than the request body, so
            // the auto-enqueue selection is always made for the caller.
            int userId = ApiGlobals.RemoteUserId;
            int currentTrackId = request.CurrentTrackId;
            
            // Get the current play queue.
            PlaylistViewModel playQueue = _playlistService.GetPlayQueue();
            // A null track list is treated as an empty queue, so currentIndex becomes -1 below and
            // everything after it still works.
            List<TrackViewModel> tracks = playQueue.Tracks?.ToList() ?? new List<TrackViewModel>();
            
            // Find the current track index within the queue based on the client-provided current track id.
            int currentIndex = tracks.FindIndex(t => t.Id == currentTrackId);
            // When the queue is empty this yields -1, which the history and remaining-track
            // arithmetic below tolerate.
            if (currentIndex < 0)
            {
                // If the track isn't found, treat the last track in the queue as the current one.
                currentIndex = tracks.Count - 1;
            }

            // Remove previous tracks beyond the retained history using the RetainAtMostPreviousTracks value.
            int tracksToRemoveFromHead = currentIndex - request.RetainAtMostPreviousTracks;

            // When the current track is the last entry, one extra head track is kept. Example: 10
            // tracks, current at index 9, retain 3 gives 9 - 3 = 6, reduced to 5, so 5 tracks
            // remain.
            if (currentIndex == tracks.Count - 1)
            {
                tracksToRemoveFromHead--;
            }

            // -1 is the sentinel for unlimited history; any other negative value makes
            // tracksToRemoveFromHead larger than currentIndex.
            bool keepAllPreviousTracks = request.RetainAtMostPreviousTracks == -1;
            bool queueChanged = false;

            // Only remove from history if not retaining everything and if there is something to remove.
            if (!keepAllPreviousTracks && tracksToRemoveFromHead > 0)
            {
                // The clamp keeps RemoveRange inside the list even when a negative retain value
                // pushes the count past the queue length.
                int countToRemove = Math.Min(tracksToRemoveFromHead, tracks.Count);
                tracks.RemoveRange(0, countToRemove);
                // currentIndex is shifted to stay on the same track after the head was removed; it
                // can go negative if the clamp removed everything.
                currentIndex -= countToRemove;

                queueChanged = true;
            }

            // Calculate how many remaining tracks after the current position exist in the queue.
            int remainingAfterCurrent = (tracks.Count - 1) - currentIndex;

            // Determine how many tracks we should auto-enqueue to satisfy the requested minimum (MaintainAtLeastTracks).
            int tracksToAdd = remainingAfterCurrent > 0 ? request.MaintainAtLeastTracks - remainingAfterCurrent : request.MaintainAtLeastTracks;

            List<TrackViewModel> autoEnqueuedTracks = new();

            if (tracksToAdd > 0)
            {
                // Use settings converted from the request to determine how AutoEnqueueTracks should behave.
                AutoEnqueueSettings autoEnqueueSettings = ToAutoEnqueueSettings(request);

                // The current track id is passed as given by the client, even when it was not
                // found in the queue.
                List<int> trackIds = await _autoEnqueue.AutoEnqueueTracks(autoEnqueueSettings, currentTrackId, userId);

                // If not using full shuffle mode, limit results to the number we want to add.
                if (autoEnqueueSettings.AutoEnqueueMode != AutoEnqueueModes.Shuffle_Complete_Database && trackIds.Count > tracksToAdd)
                {
                    trackIds = trackIds.Take(tracksToAdd).ToList();
                }

                // Ids that no longer resolve to a track are dropped silently, so fewer tracks than
                // requested may be added.
                autoEnqueuedTracks = trackIds.Select(_trackService.Get).Where(t => t != null).ToList();

                queueChanged = queueChanged || autoEnqueuedTracks.Count > 0;
            }

            // The queue is only written back when history was trimmed or tracks were added, which
            // avoids a needless persist.
            if (queueChanged)
            {
                // Prepare entries for the updated play queue and persist them.
                List<PlayQueueEntry> entries = tracks.Select(t => new PlayQueueEntry 
                { 
                    Id = t.Id, 
                    ManuallyEnqueued = t.ManuallyEnqueued 
                })
                                                     .Concat(autoEnqueuedTracks.Select(t => new PlayQueueEntry 
                                                     { 
                                                         Id = t.Id, 
                                                         ManuallyEnqueued = false 
                                                     }))
                                                     .ToList();

                _playlistService.UpdatePlayQueue(entries);
            }

            // Return only the newly added tracks (the ones which were put into the play queue).
            return autoEnqueuedTracks;
        }

        /// <summary>
        /// Converts the <see cref="TopUpQueueRequest"/> to an <see cref="AutoEnqueueSettings"/>.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>A converted <see cref="AutoEnqueueSettings"/> object.</returns>
        private static AutoEnqueueSettings ToAutoEnqueueSettings(TopUpQueueRequest request)
        {
            return new AutoEnqueueSettings
            {
                IsEnabled = request.IsEnabled,
                AutoEnqueueMode = request.Mode,
                MaintainAtLeastTracks = request.MaintainAtLeastTracks,
                RetainAtMostPreviousTracks = request.RetainAtMostPreviousTracks,
                SelectedSmartPlaylist = request.SelectedSmartPlaylistId ?? default,
            };
        }
    }
}
