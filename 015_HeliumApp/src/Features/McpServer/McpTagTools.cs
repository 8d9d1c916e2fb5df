/*
 * Exposes one MCP tool, update_tags, that previews or applies tag changes to library tracks. Each
 * call plans the changes first through McpTagChangePlanner, so any invalid request throws before
 * the user is asked or anything is written. If changes remain and dryRun is false, the user
 * confirms them through the confirmation service and then the tag writer applies them.
 */
namespace Helium.App.Features.McpServer;

/// <summary>MCP tools that change track tags.</summary>
[ModelContextProtocol.Server.McpServerToolType]
public sealed partial class McpTagTools
{
    private readonly Helium.Business.Interfaces.ITrackViewBusiness _trackViewBusiness;
    private readonly IMcpConfirmationService _confirmationService;
    private readonly IMcpTagWriter _tagWriter;

    public McpTagTools(Helium.Business.Interfaces.ITrackViewBusiness trackViewBusiness, IMcpConfirmationService confirmationService, IMcpTagWriter tagWriter)
    {
        _trackViewBusiness = trackViewBusiness;
        _confirmationService = confirmationService;
        _tagWriter = tagWriter;
    }

    /// <summary>
    /// Passed to the planner as its limit on distinct tracks per call, matching the 200 promised in
    /// the tool description.
    /// </summary>
    private const int MaxTracksPerCall = 200;

    /// <summary>
    /// The requested changes checked against the library's tracks (at most 200 tracks per call).
    /// </summary>
    private System.Collections.Generic.IReadOnlyList<McpPlannedChange> Plan(McpTagChangeRequest[] changes)
        => McpTagChangePlanner.Plan(changes ?? [], _trackViewBusiness.GetTrackById, MaxTracksPerCall);

    /// <summary>
    /// Idempotent holds because the planner drops changes whose value is already stored, so
    /// repeating a call writes nothing new.
    /// </summary>
    [ModelContextProtocol.Server.McpServerTool(Name = "update_tags", Destructive = true, Idempotent = true, OpenWorld = false)]
    [System.ComponentModel.Description("Change tag fields on tracks. Writes to the audio files and the Helium database. ALWAYS call with dryRun=true first and show the user the returned diff. When called with dryRun=false, the user must also approve the changes in a dialog in Helium. At most 200 tracks per call.")]
    public async System.Threading.Tasks.Task<McpTagUpdateResult> UpdateTags(
        [System.ComponentModel.Description("The changes to make.")] McpTagChangeRequest[] changes,
        [System.ComponentModel.Description("true (default) = only preview the changes; false = apply them after user approval in Helium.")] bool dryRun = true)
    {
        // A null changes array becomes empty, which the planner refuses with "No changes
        // supplied."
        System.Collections.Generic.IReadOnlyList<McpPlannedChange> planned = Plan(changes);

        var previews = planned.Select(p => p.ToPreview()).ToList();

        // Checked before dryRun, so even a live call with nothing to change returns without asking
        // the user.
        if (previews.Count == 0)
        {
            return new McpTagUpdateResult
            {
                DryRun = dryRun,
                Applied = false,
                TracksUpdated = 0,
                Message = "All values already match; nothing to change.",
            };
        }

        if (dryRun)
        {
            return new McpTagUpdateResult
            {
                DryRun = true,
                Applied = false,
                TracksUpdated = 0,
                Changes = previews,
                Message = "Preview only, nothing was written. Call update_tags again with dryRun=false to apply.",
            };
        }

        // Writing happens only after the user approves; a rejection returns the same previews with
        // nothing written.
        bool confirmed = await _confirmationService.ConfirmAsync(previews);
        if (!confirmed)
        {
            return new McpTagUpdateResult
            {
                DryRun = false,
                Applied = false,
                TracksUpdated = 0,
                Changes = previews,
                Message = "The user rejected the changes in Helium. Nothing was written.",
            };
        }

        System.Collections.Generic.IReadOnlyList<McpTagWriteFailure> failures = await _tagWriter.ApplyAsync(planned);
        // Counts distinct tracks so a track with several failed fields is subtracted once: 3
        // planned tracks and two failures on one track give 2 updated.
        int updated = planned.Select(p => p.TrackId).Distinct().Count() - failures.Select(f => f.TrackId).Distinct().Count();

        return new McpTagUpdateResult
        {
            DryRun = false,
            Applied = updated > 0,
            TracksUpdated = updated,
            Changes = previews,
            Failures = failures,
            Message = failures.Count == 0
                ? "All changes were written."
                : "Some tracks could not be updated; see failures.",
        };
    }
}
