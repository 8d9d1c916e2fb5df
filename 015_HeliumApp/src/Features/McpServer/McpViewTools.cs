using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using ModelContextProtocol;
using ModelContextProtocol.Server;

namespace Helium.App.Features.McpServer;

/// <summary>
/// MCP tools exposing Helium's view state: which view is active and the
/// tracks / selection it presents. These feed context to a mounted LLM so it
/// can act on what the user is looking at ("make a playlist from this
/// album", "analyze the selected tracks") without the user naming every track.
/// Read-only — no tool here mutates the view.
/// </summary>
[McpServerToolType]
public sealed class McpViewTools
{
    private readonly ITrackViewBusiness _trackViewBusiness;
    private readonly IMcpViewService _viewService;
    private readonly McpServerSettings _settings;

    public McpViewTools(ITrackViewBusiness trackViewBusiness, IMcpViewService viewService, McpServerSettings settings)
    {
        _trackViewBusiness = trackViewBusiness;
        _viewService = viewService;
        _settings = settings;
    }

    [McpServerTool(Name = "get_active_view", ReadOnly = true, Idempotent = true, OpenWorld = false),
     Description("Which view is active in Helium (e.g. MusicExplorer, AlbumDetails, ArtistDetails, Playlists, SearchResults) with a display title (e.g. \"Album · <name>\"), plus the tracks listed in that view in view order and the ids of the selected tracks. Use the track ids with play_tracks, add_to_playlist, create_playlist, analyze_audio or update_tags (e.g. field ReleaseType).")]
    public async Task<McpActiveView> GetActiveView(
        [Description("Include the tracks shown in the view.")]
        bool includeTracks = true,
        [Description("Maximum number of tracks to return.")]
        int? limit = null)
    {
        McpViewSnapshot snapshot;
        try
        {
            snapshot = await _viewService.GetActiveViewAsync();
        }
        catch (InvalidOperationException ex)
        {
            // Rethrown as McpException so the view service's failure message reaches the MCP
            // client as a tool error.
            throw new McpException(ex.Message);
        }

        var tracks = new List<HeliumTrack>();
        if (includeTracks)
        {
            // Only positive ids that still resolve to a library track are kept.
            foreach (int trackId in snapshot.TrackIds.Where(id => id > 0).Distinct())
            {
                var track = _trackViewBusiness.GetTrackById(trackId);
                if (track is not null)
                {
                    tracks.Add(track);
                }
            }
        }

        // The limit is clamped to 1..MaxResults, so zero, negative or oversized requests still
        // return at least one and at most MaxResults tracks; null falls back to MaxResults.
        int count = Math.Clamp(limit ?? _settings.MaxResults, 1, _settings.MaxResults);

        return new McpActiveView
        {
            View = snapshot.View,
            Title = snapshot.Title,
            HasTracks = snapshot.HasTrackList,
            Tracks = includeTracks ? McpTrackList.From(tracks, count) : null,
            SelectedTrackIds = snapshot.SelectedTrackIds,
            TracksNotInLibrary = includeTracks ? snapshot.TrackIds.Count(id => id <= 0) : 0
        };
    }
}
