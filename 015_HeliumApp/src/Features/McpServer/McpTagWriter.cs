/*
 * Groups the planned changes by track, loads each track once, applies all of its field changes in
 * memory, then commits every loaded track in a single call. Tracks that are gone from the library
 * or whose file is missing are recorded as failures and left out of the commit. After the commit
 * it publishes one files-tagged event, then a rating-changed event for each committed track that
 * had a Rating change.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ScriptTasks;
using Helium.Business.Interfaces;
using NeonScripting.Models;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Writes planned metadata changes to tags and publishes the file-tagged event once for the batch.
/// </summary>
public sealed class McpTagWriter : IMcpTagWriter
{
    /// <summary>
    /// Static, so commits from every instance of this class run one at a time.
    /// </summary>
    private static readonly SemaphoreSlim WriteLock = new(1, 1);

    private readonly ITrackViewBusiness _trackViewBusiness;
    private readonly IMcpUiNotifier _uiNotifier;
    private readonly IImLog _log;

    /// <summary>Initializes a new instance of the <see cref="McpTagWriter"/> class.</summary>
    public McpTagWriter(ITrackViewBusiness trackViewBusiness, IMcpUiNotifier uiNotifier, IImLog log)
    {
        _trackViewBusiness = trackViewBusiness;
        _uiNotifier = uiNotifier;
        _log = log;
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<McpTagWriteFailure>> ApplyAsync(IReadOnlyList<McpPlannedChange> changes)
    {
        var failures = new List<McpTagWriteFailure>();
        var scriptTracks = new List<NeonScriptTrack>();

        foreach (var group in changes.GroupBy(c => c.TrackId))
        {
            // A track is loaded once per group, so all of its changes land on the same object
            // before the commit.
            var scriptTrack = LoadScriptTrack(group.Key);
            if (scriptTrack is null)
            {
                failures.Add(new McpTagWriteFailure(group.Key, "Track no longer exists in the library."));
                continue;
            }

            if (!File.Exists(scriptTrack.FullFilename))
            {
                failures.Add(new McpTagWriteFailure(group.Key, "File not found: " + scriptTrack.FullFilename));
                continue;
            }

            foreach (var change in group)
            {
                change.Field.Write(scriptTrack, change.NewValue);
            }

            scriptTracks.Add(scriptTrack);
        }

        // With nothing to commit, it returns early and publishes no events.
        if (scriptTracks.Count == 0)
        {
            return failures;
        }

        await WriteLock.WaitAsync();
        try
        {
            await CommitAllChangesTask.CommitAllChanges(scriptTracks);
            _log.Info($"[MCP] Updated tags for {scriptTracks.Count} track(s).");
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _log.Warning("[MCP] Tag write failed: " + ex.Message);
            // The batch is committed in one call, so an I/O or access error marks every loaded
            // track as failed; other exceptions propagate after the lock is released.
            failures.AddRange(scriptTracks.Select(t => new McpTagWriteFailure(t.DetailId, ex.Message)));
        }
        finally
        {
            WriteLock.Release();
        }

        // Publish after the writes, on the UI thread.
        await _uiNotifier.PublishAsync(new FilesTaggedEvent());

        // Commit failures cover either all loaded tracks or none, so rating events go out only
        // after a successful commit.
        var failedIds = failures.Select(f => f.TrackId).ToHashSet();
        foreach (var track in scriptTracks.Where(t =>
                     !failedIds.Contains(t.DetailId) && changes.Any(c => c.TrackId == t.DetailId && c.Field.Name == "Rating")))
        {
            await _uiNotifier.PublishAsync(new RatingChangedEvent { DetailId = track.DetailId, Rating = track.Rating });
        }

        return failures;
    }

    /// <summary>
    /// Loads a live <see cref="NeonScriptTrack"/> for the given track, merging in the quality,
    /// biography and lyrics from the track's extra data where the track lacks them.
    /// </summary>
    private NeonScriptTrack? LoadScriptTrack(int detailId)
    {
        var track = _trackViewBusiness.GetTrackById(detailId);
        if (track is null)
        {
            return null;
        }

        var extra = _trackViewBusiness.GetExtraDataForTrack(track.DetailId);
        if (extra is not null)
        {
            // Extra data fills only empty fields; for example, a Quality of 0 takes the extra
            // data's value, while a nonzero Quality is kept.
            if (track.Quality == 0)
            {
                track.Quality = extra.Quality;
            }
            if (string.IsNullOrEmpty(track.Biography))
            {
                track.Biography = extra.Biography;
            }
            if (string.IsNullOrEmpty(track.Lyrics))
            {
                track.Lyrics = extra.Lyrics;
            }
        }

        return HeliumTrackConverter.ToScriptTrack(track);
    }
}
