/*
 * Declares the play-queue contract: building, loading and saving a queue of HeliumTrack items,
 * enqueueing tracks, stepping an active position back and forward, and reordering, removing,
 * shuffling or renaming entries. Getting the queue id, reading, saving and AutoAdjustTracks are
 * asynchronous, and every other member is synchronous.
 */
using System.Threading.Tasks;

namespace Helium.Business.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Helium.App.Models.Types;

    public interface IPlayQueueBusiness
    {
        bool HasItems { get; }
        Task<int> GetPlayQueueIdAsync();

        void CreatePlayQueue();
        Task ReadPlayQueueFromDatabaseAsync();
        List<HeliumTrack> GetPlayQueue();
        /// <summary>
        /// Two active-index setters are declared, this one and SetActivePlayQueueIndex, so an
        /// implementer must supply both.
        /// </summary>
        void SetActiveIndex(int index);
        void EnqueueAndPlay(List<HeliumTrack> tracks);
        void EnqueueAndPlayAllManual(List<HeliumTrack> tracks);
        /// <summary>
        /// Unlike EnqueueLast this returns an int, and when manuallyEnqueued is omitted, true is
        /// passed.
        /// </summary>
        int EnqueueNext(List<HeliumTrack> tracks, bool manuallyEnqueued = true);
        void EnqueueLast(List<HeliumTrack> tracks, bool manuallyEnqueued = true);
        void SetActivePlayQueueIndex(int index);
        int ActivePlayQueueIndex { get; }
        Guid ActiveUid { get; }
        HeliumTrack ActiveTrack { get; }
        /// <summary>
        /// Each CanGo property is declared next to the move it guards, PreviousTrack or NextTrack.
        /// </summary>
        bool CanGoPreviousTrack { get; }
        void PreviousTrack();
        bool CanGoNextTrack { get; }
        void NextTrack();
        Task SavePlayQueueAsync();

        void DeleteTracks(List<HeliumTrack> tracks);
        void ClearPlayQueue();
        void MoveItemsUp(List<int> selectedIndexes);
        void MoveItemsDown(List<int> selectedIndexes);
        bool RemoveItemsByDetailId(List<HeliumTrack> tracks);

        /// <summary>
        /// Takes Guid keys, while UpdateChangedTracks and UpdateSpecificTrack take int detail ids.
        /// </summary>
        void UpdateTrackOrder(List<Guid> newOrder);
        void UpdateChangedTracks(List<int> affectedDetailIds);
        void UpdateSpecificTrack(int detailId);
        void Shuffle();
        /// <summary>
        /// Calls that omit reindex pass false.
        /// </summary>
        Task AutoAdjustTracks(bool reindex = false);
        void UpdateFilename(string source, string dest);
        int NumberOfTracks { get; }
        string TitleForIndex(int index);
        /// <summary>
        /// Accepts any IEnumerable of tracks, where the other enqueue members take a List.
        /// </summary>
        void AddFilesToPlayQueueAtPosition(int position, IEnumerable<HeliumTrack> tracks);
        /// <summary>
        /// A read-only property despite its Get prefix, so it is read without parentheses.
        /// </summary>
        HeliumTrack GetNextTrack { get; }
        int PlayQueueHash { get; }


    }
}
