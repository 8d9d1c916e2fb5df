using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.App.Dal.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Business.Caches;
using Helium.Business.Interfaces;

namespace Helium.Business
{
    /// <summary>
    /// The play queue: PlayQueueCache's ordered entries (copies of cached tracks, each with its own UniqueId) and the
    /// active position, stored for the active user through the play queue repository (049). Auto-enqueue keeps the
    /// queue at its settings' length with the auto-enqueue repository (019).
    /// </summary>
    public class PlayQueueBusiness : IPlayQueueBusiness
    {
        private readonly IPlayQueueDal _dal;
        private readonly IAutoEnqueue _autoEnqueue;
        private readonly IAutoEnqueueSettings _autoEnqueueSettings;

        public PlayQueueBusiness(IPlayQueueDal dal, IAutoEnqueue autoEnqueue, IAutoEnqueueSettings autoEnqueueSettings)
        {
            _dal = dal;
            _autoEnqueue = autoEnqueue;
            _autoEnqueueSettings = autoEnqueueSettings;
        }

        private static List<HeliumTrack> Tracks => PlayQueueCache.Tracks;

        private static HeliumTrack Entry(HeliumTrack track, bool manuallyEnqueued)
        {
            var entry = track.Clone();
            entry.UniqueId = Guid.NewGuid();
            entry.ManuallyEnqueued = manuallyEnqueued;
            return entry;
        }

        private static List<HeliumTrack> Entries(IEnumerable<HeliumTrack> tracks, bool manuallyEnqueued) =>
            tracks.Select(t => Entry(t, manuallyEnqueued)).ToList();

        public bool HasItems => Tracks.Count > 0;

        public int NumberOfTracks => Tracks.Count;

        public Task<int> GetPlayQueueIdAsync() => _dal.GetPlayQueueIdAsync();

        public void CreatePlayQueue() => _dal.CreatePlayQueue();

        /// <summary>
        /// Replaces the queue with the stored one; stored tracks no longer in the track cache are left out.
        /// </summary>
        public async Task ReadPlayQueueFromDatabaseAsync()
        {
            var items = await _dal.GetPlayQueueAsync();
            Tracks.Clear();
            foreach (var item in items)
            {
                if (TracksCache.Tracks.TryGetValue(item.Id, out var track))
                    Tracks.Add(Entry(track, item.Manual));
            }

            PlayQueueCache.Reindex();
            if (PlayQueueCache.ActiveIndex >= Tracks.Count)
                PlayQueueCache.ActiveIndex = 0;
        }

        public Task SavePlayQueueAsync() => Task.Run(() => _dal.SavePlayQueue(Tracks.ToList()));

        public List<HeliumTrack> GetPlayQueue() => Tracks;

        public void SetActiveIndex(int index) => PlayQueueCache.ActiveIndex = index;

        public void SetActivePlayQueueIndex(int index) => PlayQueueCache.ActiveIndex = index;

        public int ActivePlayQueueIndex => PlayQueueCache.ActiveIndex;

        public HeliumTrack ActiveTrack =>
            PlayQueueCache.ActiveIndex >= 0 && PlayQueueCache.ActiveIndex < Tracks.Count ? Tracks[PlayQueueCache.ActiveIndex] : null;

        public Guid ActiveUid => ActiveTrack?.UniqueId ?? Guid.Empty;

        public HeliumTrack GetNextTrack => CanGoNextTrack ? Tracks[PlayQueueCache.ActiveIndex + 1] : null;

        public bool CanGoPreviousTrack => PlayQueueCache.ActiveIndex > 0 && Tracks.Count > 0;

        public void PreviousTrack()
        {
            if (CanGoPreviousTrack)
                PlayQueueCache.ActiveIndex--;
        }

        public bool CanGoNextTrack => PlayQueueCache.ActiveIndex < Tracks.Count - 1;

        public void NextTrack()
        {
            if (CanGoNextTrack)
                PlayQueueCache.ActiveIndex++;
        }

        /// <summary>
        /// The tracks become the queue (user-queued) and the first one the active track.
        /// </summary>
        public void EnqueueAndPlay(List<HeliumTrack> tracks)
        {
            Tracks.Clear();
            Tracks.AddRange(Entries(tracks, true));
            PlayQueueCache.ActiveIndex = 0;
            PlayQueueCache.Reindex();
        }

        public void EnqueueAndPlayAllManual(List<HeliumTrack> tracks) => EnqueueAndPlay(tracks);

        /// <summary>
        /// Inserts the tracks after the active track (at the start of an empty queue) and returns the position of the
        /// first one.
        /// </summary>
        public int EnqueueNext(List<HeliumTrack> tracks, bool manuallyEnqueued = true)
        {
            var position = Tracks.Count == 0 ? 0 : Math.Min(PlayQueueCache.ActiveIndex + 1, Tracks.Count);
            Tracks.InsertRange(position, Entries(tracks, manuallyEnqueued));
            PlayQueueCache.Reindex();
            return position;
        }

        public void EnqueueLast(List<HeliumTrack> tracks, bool manuallyEnqueued = true)
        {
            Tracks.AddRange(Entries(tracks, manuallyEnqueued));
            PlayQueueCache.Reindex();
        }

        public void AddFilesToPlayQueueAtPosition(int position, IEnumerable<HeliumTrack> tracks)
        {
            position = Math.Max(0, Math.Min(position, Tracks.Count));
            var entries = Entries(tracks, true);
            Tracks.InsertRange(position, entries);
            // The active track stays active when entries go in before it.
            if (position <= PlayQueueCache.ActiveIndex && Tracks.Count > entries.Count)
                PlayQueueCache.ActiveIndex += entries.Count;
            PlayQueueCache.Reindex();
        }

        /// <summary>
        /// Removes the given queue entries (by UniqueId); the active track stays active when it remains.
        /// </summary>
        public void DeleteTracks(List<HeliumTrack> tracks)
        {
            var ids = new HashSet<Guid>(tracks.Select(t => t.UniqueId));
            RemoveWhere(t => ids.Contains(t.UniqueId));
        }

        /// <summary>
        /// Removes every entry of the given tracks' detail ids; true when any was removed.
        /// </summary>
        public bool RemoveItemsByDetailId(List<HeliumTrack> tracks)
        {
            var ids = new HashSet<int>(tracks.Select(t => t.DetailId));
            return RemoveWhere(t => ids.Contains(t.DetailId)) > 0;
        }

        private static int RemoveWhere(Func<HeliumTrack, bool> predicate)
        {
            var active = Tracks.Count > 0 && PlayQueueCache.ActiveIndex < Tracks.Count ? Tracks[PlayQueueCache.ActiveIndex] : null;
            var removedBeforeActive = Tracks.Take(PlayQueueCache.ActiveIndex).Count(predicate);
            var removed = Tracks.RemoveAll(t => predicate(t));
            if (active != null && Tracks.Contains(active))
                PlayQueueCache.ActiveIndex = Tracks.IndexOf(active);
            else
                PlayQueueCache.ActiveIndex = Math.Max(0, Math.Min(PlayQueueCache.ActiveIndex - removedBeforeActive, Tracks.Count - 1));
            PlayQueueCache.Reindex();
            return removed;
        }

        public void ClearPlayQueue()
        {
            Tracks.Clear();
            PlayQueueCache.ActiveIndex = 0;
        }

        /// <summary>
        /// Each selected entry changes place with the one above it (lowest position first; one at the top stays).
        /// </summary>
        public void MoveItemsUp(List<int> selectedIndexes)
        {
            foreach (var index in selectedIndexes.Distinct().OrderBy(i => i))
            {
                if (index > 0 && index < Tracks.Count && !selectedIndexes.Contains(index - 1))
                    Swap(index, index - 1);
            }

            PlayQueueCache.Reindex();
        }

        /// <summary>
        /// Each selected entry changes place with the one below it (highest position first; one at the end stays).
        /// </summary>
        public void MoveItemsDown(List<int> selectedIndexes)
        {
            foreach (var index in selectedIndexes.Distinct().OrderByDescending(i => i))
            {
                if (index >= 0 && index < Tracks.Count - 1 && !selectedIndexes.Contains(index + 1))
                    Swap(index, index + 1);
            }

            PlayQueueCache.Reindex();
        }

        private static void Swap(int a, int b)
        {
            (Tracks[a], Tracks[b]) = (Tracks[b], Tracks[a]);
            if (PlayQueueCache.ActiveIndex == a)
                PlayQueueCache.ActiveIndex = b;
            else if (PlayQueueCache.ActiveIndex == b)
                PlayQueueCache.ActiveIndex = a;
        }

        /// <summary>
        /// Puts the entries in the order of the given ids; entries not named keep their order after them.
        /// </summary>
        public void UpdateTrackOrder(List<Guid> newOrder)
        {
            var active = ActiveTrack;
            var position = newOrder.Select((id, i) => (id, i)).GroupBy(x => x.id).ToDictionary(g => g.Key, g => g.First().i);
            var ordered = Tracks.OrderBy(t => position.TryGetValue(t.UniqueId, out var p) ? p : int.MaxValue).ToList();
            Tracks.Clear();
            Tracks.AddRange(ordered);
            if (active != null)
                PlayQueueCache.ActiveIndex = Tracks.IndexOf(active);
            PlayQueueCache.Reindex();
        }

        /// <summary>
        /// Shuffles the entries; the active track moves to the top and stays active.
        /// </summary>
        public void Shuffle()
        {
            var active = ActiveTrack;
            var rest = Tracks.Where(t => !ReferenceEquals(t, active)).OrderBy(_ => Random.Shared.Next()).ToList();
            Tracks.Clear();
            if (active != null)
                Tracks.Add(active);
            Tracks.AddRange(rest);
            PlayQueueCache.ActiveIndex = 0;
            PlayQueueCache.Reindex();
        }

        /// <summary>
        /// With auto-enqueue on: drops played entries beyond the number to retain, then adds tracks chosen by the
        /// auto-enqueue mode while fewer than the number to maintain follow the active track.
        /// </summary>
        public async Task AutoAdjustTracks(bool reindex = false)
        {
            if (_autoEnqueueSettings != null && _autoEnqueueSettings.IsEnabled)
            {
                var surplus = PlayQueueCache.ActiveIndex - _autoEnqueueSettings.RetainAtMostPreviousTracks;
                if (surplus > 0)
                {
                    Tracks.RemoveRange(0, surplus);
                    PlayQueueCache.ActiveIndex -= surplus;
                }

                var following = Tracks.Count - PlayQueueCache.ActiveIndex - 1;
                if (following < _autoEnqueueSettings.MaintainAtLeastTracks)
                {
                    var currentId = ActiveTrack?.DetailId ?? 0;
                    var ids = await _autoEnqueue.AutoEnqueueTracks(_autoEnqueueSettings, currentId, HeliumGlobal.Instance.ActiveUserId);
                    foreach (var id in ids)
                    {
                        if (TracksCache.Tracks.TryGetValue(id, out var track))
                            Tracks.Add(Entry(track, false));
                    }
                }

                reindex = true;
            }

            if (reindex)
                PlayQueueCache.Reindex();
        }

        /// <summary>
        /// Takes over the cached track data for the entries of the given detail ids (keeping their queue identity).
        /// </summary>
        public void UpdateChangedTracks(List<int> affectedDetailIds)
        {
            var ids = new HashSet<int>(affectedDetailIds);
            for (var i = 0; i < Tracks.Count; i++)
            {
                if (ids.Contains(Tracks[i].DetailId) && TracksCache.Tracks.TryGetValue(Tracks[i].DetailId, out var track))
                {
                    var entry = track.Clone();
                    entry.UniqueId = Tracks[i].UniqueId;
                    entry.ManuallyEnqueued = Tracks[i].ManuallyEnqueued;
                    Tracks[i] = entry;
                }
            }

            PlayQueueCache.Reindex();
        }

        public void UpdateSpecificTrack(int detailId) => UpdateChangedTracks(new List<int> { detailId });

        /// <summary>
        /// Points the entries of a moved or renamed file at its new name.
        /// </summary>
        public void UpdateFilename(string source, string dest)
        {
            foreach (var track in Tracks.Where(t => string.Equals(t.FullFilename, source, StringComparison.OrdinalIgnoreCase)))
            {
                track.Path = System.IO.Path.GetDirectoryName(dest);
                track.Filename = System.IO.Path.GetFileName(dest);
            }
        }

        public string TitleForIndex(int index) => index >= 0 && index < Tracks.Count ? Tracks[index].Title : string.Empty;

        /// <summary>
        /// Changes whenever the entries or their order change.
        /// </summary>
        public int PlayQueueHash
        {
            get
            {
                var hash = new HashCode();
                foreach (var track in Tracks)
                    hash.Add(track.UniqueId);
                return hash.ToHashCode();
            }
        }
    }
}
