/*
 * Exposes three MCP tools for running audio analysis on library tracks: start a job, read its
 * status, and cancel it. AnalyzeAudio turns the tool input into a list of tracks, either by id or
 * by folder. It drops the tracks that already have the requested values and asks the user in the
 * app to approve. Only after approval does it hand the remaining tracks to the job service. The
 * status and cancel tools simply pass through to that same job service.
 */
using System.ComponentModel;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using ModelContextProtocol;
using ModelContextProtocol.Server;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Returned by analyze_audio whether or not a job was started; Started and JobId are set only when
/// one was.
/// </summary>
public sealed record McpAnalysisStartResult
{
    public bool Started { get; init; }
    public string JobId { get; init; } = string.Empty;
    /// <summary>Tracks that will be analysed (after skipping ones that already have the values).</summary>
    public int TracksToAnalyze { get; init; }
    /// <summary>Tracks skipped because they already have the requested values.</summary>
    public int AlreadyComplete { get; init; }
    /// <summary>
    /// Filled only when trackIds were given; holds each distinct id that matched no track.
    /// </summary>
    public IReadOnlyList<int> UnknownTrackIds { get; init; } = [];
    public string Message { get; init; } = string.Empty;
}

[McpServerToolType]
public sealed class McpAnalysisTools
{
    private const int MaxTracks = 10000;

    private readonly ITrackViewBusiness _trackViewBusiness;
    private readonly IMcpAnalysisJobService _jobService;
    private readonly IMcpConfirmationService _confirmationService;

    public McpAnalysisTools(
        ITrackViewBusiness trackViewBusiness,
        IMcpAnalysisJobService jobService,
        IMcpConfirmationService confirmationService)
    {
        _trackViewBusiness = trackViewBusiness;
        _jobService = jobService;
        _confirmationService = confirmationService;
    }

    [McpServerTool(Name = "analyze_audio", Destructive = true, Idempotent = true, OpenWorld = false)]
    [Description("Calculate Temperature (energy 1-10), BPM and/or initial key with Helium's audio analysis and write the results to the tags and database. " +
                 "By default only tracks missing a value are processed; existing values are kept. Give either trackIds or folder. " +
                 "The user must approve the job in Helium. The job runs in the background (seconds per track); follow it with get_analysis_status.")]
    public async Task<McpAnalysisStartResult> AnalyzeAudio(
        [Description("Track ids to analyze.")] int[]? trackIds = null,
        [Description("Folder path; all library tracks in it are analyzed.")] string? folder = null,
        [Description("Include tracks in subfolders of folder.")] bool includeSubfolders = true,
        [Description("Calculate Temperature where missing.")] bool calculateTemperature = true,
        [Description("Calculate BPM where missing.")] bool calculateBpm = true,
        [Description("Recalculate Temperature even for tracks that already have one.")] bool overwriteTemperature = false,
        [Description("Detect the initial key (Camelot notation, e.g. \"8B\") where missing. Slower: decodes the whole file.")] bool calculateKey = false)
    {
        int[]? ids = trackIds is { Length: > 0 } ? trackIds : null;
        string? path = string.IsNullOrWhiteSpace(folder) ? null : folder;
        // True when both inputs or neither were given, so exactly one of trackIds or folder is
        // required. An empty array or a blank folder counts as not given.
        if ((ids == null) == (path == null))
        {
            throw new McpException("Give either trackIds or folder.");
        }
        if (!calculateTemperature && !calculateBpm && !calculateKey)
        {
            throw new McpException("Nothing to calculate: enable calculateTemperature, calculateBpm and/or calculateKey.");
        }

        List<HeliumTrack> tracks = new();
        List<int> unknownIds = new();
        if (ids != null)
        {
            // Duplicate ids are looked up only once, so they neither inflate the counts nor add
            // the same track twice.
            foreach (int id in ids.Distinct())
            {
                HeliumTrack? track = _trackViewBusiness.GetTrackById(id);
                if (track == null)
                {
                    unknownIds.Add(id);
                }
                else
                {
                    tracks.Add(track);
                }
            }
        }
        else if (path != null)
        {
            // Folder mode filters the tracks returned by the track cache using McpFolderFilter,
            // which matches the folder with or without its subfolders.
            tracks = McpFolderFilter.InFolder(
                _trackViewBusiness.GetTracksFromCache(string.Empty, false, 0, string.Empty, null, null, string.Empty), path, includeSubfolders).ToList();
        }

        // The limit applies to the resolved tracks before complete ones are removed. For example,
        // a folder with 12,000 tracks is rejected even if only 100 of them need work.
        if (tracks.Count > MaxTracks)
        {
            throw new McpException($"Too many tracks ({tracks.Count}). At most {MaxTracks} per job.");
        }

        McpAnalysisOptions options = new(calculateTemperature, calculateBpm, overwriteTemperature, calculateKey);
        List<HeliumTrack> toAnalyze = tracks.Where(options.NeedsWork).ToList();
        // For example, 40 resolved tracks of which 30 still need work gives AlreadyComplete = 10.
        int alreadyComplete = tracks.Count - toAnalyze.Count;

        // Nothing needs work, so no confirmation is shown and no job is started; the message tells
        // apart "no tracks matched" and "all tracks complete".
        if (toAnalyze.Count == 0)
        {
            return new McpAnalysisStartResult
            {
                AlreadyComplete = alreadyComplete,
                UnknownTrackIds = unknownIds,
                Message = tracks.Count == 0
                    ? "No matching tracks found in the library."
                    : "All tracks already have the requested values."
            };
        }

        // Builds the list of requested values for the prompt. For example, temperature with
        // overwrite plus key gives "Temperature (recalculate all), Initial key".
        string what = string.Join(", ", new[]
        {
            calculateTemperature ? (overwriteTemperature ? "Temperature (recalculate all)" : "Temperature") : null,
            calculateBpm ? "BPM" : null,
            calculateKey ? "Initial key" : null
        }.Where(s => s != null));
        // Fills the translated template with the track count as argument 0 and the value list as
        // argument 1.
        string question = string.Format(TranslationHelper.GetString("McpAnalysisConfirm"), toAnalyze.Count, what);

        // Waits for the user's answer in the app; declining returns the counts but starts nothing.
        if (!await _confirmationService.ConfirmMessageAsync(question, TranslationHelper.GetString("McpAnalysisHeader")))
        {
            return new McpAnalysisStartResult
            {
                TracksToAnalyze = toAnalyze.Count,
                AlreadyComplete = alreadyComplete,
                UnknownTrackIds = unknownIds,
                Message = "The user declined the analysis in Helium. Nothing was changed."
            };
        }

        McpAnalysisJobStatus status;
        try
        {
            status = _jobService.Start(toAnalyze, options);
        }
        catch (InvalidOperationException ex)
        {
            // Start throws InvalidOperationException while another job is running; that message is
            // passed back to the MCP client.
            throw new McpException(ex.Message);
        }

        return new McpAnalysisStartResult
        {
            Started = true,
            JobId = status.JobId,
            TracksToAnalyze = toAnalyze.Count,
            AlreadyComplete = alreadyComplete,
            UnknownTrackIds = unknownIds,
            Message = "Analysis started in the background. Call get_analysis_status with the jobId to follow progress."
        };
    }

    [McpServerTool(Name = "get_analysis_status", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("Progress and results of an analyze_audio job. Without jobId, returns the latest job.")]
    public McpAnalysisJobStatus GetAnalysisStatus([Description("Job id returned by analyze_audio.")] string? jobId = null)
    {
        // A null jobId becomes an empty string, which the job service treats as "latest job"; no
        // job at all becomes an MCP error.
        return _jobService.GetStatus(jobId ?? string.Empty) ?? throw new McpException("No analysis job found.");
    }

    [McpServerTool(Name = "cancel_analysis", Destructive = false, Idempotent = true, OpenWorld = false)]
    [Description("Stop a running analyze_audio job. Tracks already analyzed keep their new values.")]
    public string CancelAnalysis([Description("Job id returned by analyze_audio.")] string jobId)
    {
        // Returns the second message both for an unknown id and for a job that has already
        // finished.
        return _jobService.Cancel(jobId) ? "Cancellation requested." : "No running job with that id.";
    }
}
