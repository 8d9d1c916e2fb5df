using System.Data.Common;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;
using Helium.Abstractions.Interfaces;
using Helium.Business.Interfaces;

namespace Helium.Business;

public class SyncJournalBusiness : ISyncJournalBusiness
{
    private readonly ISyncJournalDal _syncJournalDal;
    private readonly ITrackViewBusiness _trackViewBusiness;
    private readonly IImLog _log;

    /// <summary>
    /// Highest journal ID already processed; starts at 0, so the first poll reads the whole
    /// journal. Held per instance, so a new instance rereads everything.
    /// </summary>
    private int _lastSeenId;

    public SyncJournalBusiness(
        ISyncJournalDal syncJournalDal,
        ITrackViewBusiness trackViewBusiness,
        IImLog log)
    {
        _syncJournalDal = syncJournalDal;
        _trackViewBusiness = trackViewBusiness;
        _log = log;
    }

    // Polls tblSyncJournal for new entries and, when found, refreshes the affected entries in the
    // cache: Track journal entries are recached. Smart playlist entries are reported to the caller.
    public async Task<SyncJournalChanges> CheckForChangesAsync()
    {
        _log.Info($"SyncJournal: checking tblSyncJournal for changes since ID {_lastSeenId}.");

        List<SyncJournalEntry> changes;
        try
        {
            changes = await _syncJournalDal.GetChangesSinceAsync(_lastSeenId);
        }
        catch (DbException dbEx)
        {
            // Reading the journal is advisory, not authoritative; a failure here should not
            // blow away the UI. The next poll will try again.
            _log.Warning("SyncJournal: failed to read tblSyncJournal: " + dbEx.Message);
            // The high-water mark is not advanced on failure, so the same entries are read again
            // on the next poll.
            return SyncJournalChanges.None;
        }

        if (changes.Count == 0)
        {
            _log.Info("SyncJournal: no changes found.");
            return SyncJournalChanges.None;
        }

        _log.Info($"SyncJournal: found {changes.Count} change(s), refreshing cache.");

        // Drop the track mappings, then recache every track whose entity ID appears in the journal.
        _trackViewBusiness.InvalidateTrackMappings();

        // Distinct stops a track edited several times in one batch from being recached more than
        // once.
        List<int> trackIds = changes
            .Where((SyncJournalEntry c) => c.EntityType == "Track")
            .Select((SyncJournalEntry c) => c.EntityId)
            .Distinct()
            .ToList();

        if (trackIds.Count > 0)
        {
            await _trackViewBusiness.RecacheTracksAsync(trackIds, false);
            foreach (int detailId in trackIds)
            {
                _log.Info($"SyncJournal: refreshed track cache entry for Detail_ID={detailId}.");
            }
        }

        // Advance the high-water mark to the highest ID in the batch.
        foreach (SyncJournalEntry change in changes)
        {
            if (change.Id > _lastSeenId)
            {
                _lastSeenId = change.Id;
            }
        }

        _log.Info($"SyncJournal: cache refresh complete, last seen journal ID is now {_lastSeenId}.");

        // True if any smart-playlist edit appeared in this batch. The caller owns the smart
        // playlist cache, so invalidation is left to it.
        bool smartPlaylistsChanged = changes.Any((SyncJournalEntry c) => c.EntityType == "SmartPlaylist");

        return new SyncJournalChanges(smartPlaylistsChanged);
    }
}
