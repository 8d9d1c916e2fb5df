/*
 * Exposes the user's current track list as a read-only chat tool, reading it from the per-request
 * tool context and resolving ids to summaries through the tracks cache. GetActiveView returns the
 * full id and selection lists but summarises only the first ids the limit allows, and Summaries
 * keeps the view's order while dropping ids the cache does not return.
 */
using System.ComponentModel;
using System.Linq;
using Helium.Api.Common.Ai;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.ViewModels;
using ModelContextProtocol.Server;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// Native-chat tools for the track list the user is looking at right now (the request can carry one). See <see cref="AiLibraryTools"/>.
/// </summary>
[McpServerToolType]
public sealed class AiViewTools(IAiToolContext toolContext, ITracksCache tracksCache)
{
    [McpServerTool(Name = "get_active_view", ReadOnly = true, Idempotent = true, OpenWorld = false),
     Description("The track list the user is looking at in the web app (e.g. an album, playlist or search result), " +
                 "for requests like \"this album\", \"these tracks\" or \"the selected tracks\". " +
                 "selectedTrackIds lists the tracks the user selected, if any.")]
    public AiActiveViewResult GetActiveView(
        [Description("Include track summaries (default true); false returns only ids.")] bool includeTracks = true,
        [Description("Maximum number of track summaries to return.")] int? limit = null)
    {
        var view = toolContext.ActiveView;
        if (view == null || view.TrackIds is not { Count: > 0 })
        {
            // With no view or no ids, returns a zero count and empty lists plus a message rather
            // than failing.
            return new AiActiveViewResult(null, 0, [], [], [],
                "The user is not looking at a track list right now.");
        }

        // The count and id list stay complete even when summaries are cut by the limit or skipped.
        var tracks = includeTracks ? Summaries(view.TrackIds.Take(AiLibraryTools.EffectiveLimit(limit)).ToList()) : [];
        return new AiActiveViewResult(view.Path, view.TrackIds.Count, view.TrackIds, view.SelectedTrackIds, tracks, null);
    }

    private IReadOnlyList<AiTrackSummary> Summaries(IReadOnlyList<int> ids)
    {
        // Ids are deduplicated only for the lookup; mapping back through the dictionary still
        // gives a repeated id one summary per occurrence.
        var byId = tracksCache.GetByIdList(ids.Distinct().ToList()).Item1.ToDictionary(t => t.Id);
        return ids.Where(byId.ContainsKey).Select(id => AiTrackSummary.From(byId[id])).ToList();
    }
}
