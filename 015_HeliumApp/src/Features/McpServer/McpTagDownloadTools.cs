/*
 * Backs the download_tags MCP tool: it validates the source and the ids, resolves the ids to
 * library tracks, and asks the tag download service to open the wizard, returning as soon as that
 * call completes. No tags are written here; the result only counts the tracks passed on and lists
 * the ids that were not found.
 */
using System.ComponentModel;
using Helium.App.Features.TagDownloader;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using ModelContextProtocol;
using ModelContextProtocol.Server;

namespace Helium.App.Features.McpServer;

/// <summary>MCP tool that opens Helium's tag downloader wizard for a release.</summary>
[McpServerToolType]
public sealed class McpTagDownloadTools(ITrackViewBusiness trackViewBusiness, IMcpTagDownloadService tagDownload)
{
    /// <summary>
    /// Cap on ids per call, matching the 200 promised in the tool description.
    /// </summary>
    private const int MaxTracks = 200;

    /// <summary>Opens the tag downloader wizard for the tracks of one release.</summary>
    [McpServerTool(Name = "download_tags", Destructive = false, Idempotent = false, OpenWorld = true)]
    [Description(
        "Open Helium's tag downloader for the tracks of one release (album), searching Discogs or MusicBrainz. The user selects the matching release and approves the downloaded tags in Helium; nothing is written until they finish the wizard. Returns as soon as the window is open. Pass all tracks of the release in track order. At most 200 tracks per call.")]
    public async Task<McpTagDownloadResult> DownloadTags(
        [Description("Track ids from search_tracks, all belonging to the same release.")]
        int[] trackIds,
        [Description("discogs (default) or musicbrainz.")]
        string source = "discogs")
    {
        // The source is checked first, so a bad source is reported even when the id list is also
        // invalid; null and any other name are rejected.
        var downloadSource = (source?.Trim().ToLowerInvariant()) switch
        {
            "discogs" => TagDownloaderSource.Discogs,
            "musicbrainz" => TagDownloaderSource.MusicBrainz,
            _ => throw new McpException("source must be discogs or musicbrainz.")
        };

        if (trackIds.Length == 0)
        {
            throw new McpException("Supply at least one track id.");
        }

        if (trackIds.Length > MaxTracks)
        {
            throw new McpException($"At most {MaxTracks} tracks per call.");
        }

        var tracks = new List<HeliumTrack>();
        var unknown = new List<int>();

        // The given order is kept, which matters because the description asks for track order;
        // unknown ids are skipped and returned to the caller.
        foreach (var trackId in trackIds)
        {
            var track = trackViewBusiness.GetTrackById(trackId);

            if (track is null)
            {
                unknown.Add(trackId);
                continue;
            }

            tracks.Add(track);
        }

        if (tracks.Count == 0)
        {
            throw new McpException("None of the track ids exist in the library.");
        }

        // An InvalidOperationException here, such as the UI being unavailable, becomes an
        // McpException with the same message.
        try
        {
            await tagDownload.OpenAsync(tracks, downloadSource);
        }
        catch (InvalidOperationException ex)
        {
            throw new McpException(ex.Message);
        }

        return new McpTagDownloadResult(downloadSource.ToString(), tracks.Count, unknown,
            $"The tag downloader is open in Helium for {tracks.Count} track(s). The user picks the match and saves the tags there.");
    }
}
