/*
 * Turns the model's requested tag edits into a pending proposal instead of writing them.
 * UpdateTags checks the user's permission. PlanAsync loads the named tracks, and their albums only
 * when needed, then hands both to AiTagChangePlanner. A non-empty result is stored in the proposal
 * store under a new id and pushed to the chat as a client event. The user and conversation come
 * from the shared tool context, so every call needs an active conversation.
 */
using System.ComponentModel;
using ModelContextProtocol;
using ModelContextProtocol.Server;
using Helium.Api.Models.ViewModels;
using ITrackService = Helium.Api.Models.Interfaces.Services.ITrackService;
using IAlbumService = Helium.Api.Models.Interfaces.Services.IAlbumService;
using IUserService = Helium.Api.Models.Interfaces.Services.IUserService;
using Helium.Api.Models.Interfaces.Services;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// The AI's write access to track tags. Any change needs the user's Apply: the model
/// can only propose, and a card with the proposed changes appears in the chat.
/// </summary>
[McpServerToolType]
public sealed class AiTagTools(ITrackService trackService, IAlbumService albumService,
        IUserService userService, IAiToolContext toolContext, IAiTagProposalStore proposalStore)
{
    /// <summary>
    /// Caps one proposal's tracks. PlanAsync also uses it to bound the track lookups, and it is
    /// passed on to the planner.
    /// </summary>
    public const int MaxTracks = 200;

    [McpServerTool(Name = "update_tags", Destructive = false, OpenWorld = false),
        Description("Propose tag changes on tracks. Nothing is written by this call: the user reviews " +
                    "the changes in the chat and clicks Apply, which writes the audio files and the " +
                    "database. You'll be told the outcome in the next message. At most 200" +
                    " tracks per proposal. Fields: Artist, Title, Subtitle, Remix, Album, Genre, Comment, " +
                    "CatalogNumber, ReleaseYear, Bpm, TrackNumber, CdNumber, AlbumArtist, Publisher, " +
                    "ReleaseType, Rating, Temperature, InitialKey")]
    public async Task<AiTagProposalResult> UpdateTags(
            [Description("The changes to propose.")] AiTagChangeRequest[] changes)
    {
        if (!userService.GetUserPermissions(toolContext.UserId).CanEditTagsAndAlbumCollections)
        {
            // Thrown, so no proposal card appears for an action the user isn't allowed to do.
            throw new McpException("This user is not allowed to edit tags.");
        }

        // An empty plan means every requested value already matches. No proposal is then stored
        // and ProposalId is null.
        var proposed = await PlanAsync(changes);
        if (proposed.Count == 0)
        {
            return new AiTagProposalResult(null, 0, 0, "All values already match; nothing to change.");
        }

        var proposal = new AiTagProposal(Guid.NewGuid(), toolContext.UserId,
            toolContext.ConversationId, DateTime.UtcNow, proposed);
        // The proposal is stored before the event is published, so the id the chat card carries is
        // already in the store.
        proposalStore.Add(proposal);

        toolContext.PublishClientEvent(AiStreamEvent.TagProposal(proposal));

        // ChangeCount counts individual changes and TrackCount comes from the proposal. For
        // example, two fields changed on one track give 2 and 1.
        return new AiTagProposalResult(proposal.Id, proposed.Count, proposal.TrackCount,
            "The changes are shown to the user with an Apply button. Nothing has been written yet; " +
            "don't propose the same changes again.");
    }

    /// <summary>Reads every track and the albums involved, then lets the planner build the list.</summary>
    private async Task<IReadOnlyList<AiTagChange>> PlanAsync(AiTagChangeRequest[] changes)
    {
        // Ids are deduplicated, which keeps ToDictionary from hitting a duplicate key. At most
        // MaxTracks + 1 of them are read, so 5,000 ids cost only 201 lookups. Ids with no track
        // return null and are dropped by OfType.
        var tracks = changes
            .Select(c => c.TrackId)
            .Distinct()
            .Take(MaxTracks + 1)
            .Select(GetTrack)
            .OfType<TrackViewModel>()
            .ToDictionary(t => t.Id);

        var albums = new Dictionary<int, AlbumViewModel>();
        // Albums are fetched only if a change needs them. Tracks with AlbumId 0 or less have no
        // album to look up.
        if (AiTagChangePlanner.NeedsAlbums(changes))
        {
            var albumIds = tracks.Values.Select(t => t.AlbumId).Where(id => id > 0).Distinct();
            var details = await albumService.GetByIdList(albumIds);
            albums = details.Albums.ToDictionary(a => a.Id);
        }

        try
        {
            // Both lookups return null for an id that was not loaded, so the planner decides how
            // to handle missing tracks or albums.
            return AiTagChangePlanner.Plan(changes,
                id => tracks.GetValueOrDefault(id),
                MaxTracks,
                id => albums.GetValueOrDefault(id));
        }
        catch (ArgumentException ex)
        {
            // Rethrown as McpException so the planner's message reaches the model as a tool error.
            throw new McpException(ex.Message);
        }
    }

    /// <summary>
    /// GetSimple is checked first, so a missing track yields null instead of calling Get.
    /// </summary>
    private TrackViewModel? GetTrack(int trackId)
        => trackService.GetSimple(trackId) is null ? null : trackService.Get(trackId);
}

public sealed record AiTagProposalResult(Guid? ProposalId, int ChangeCount, int TrackCount, string Message)
{
    public Guid? ProposalId { get; init; } = ProposalId;
    public int ChangeCount { get; init; } = ChangeCount;
    public int TrackCount { get; init; } = TrackCount;
    public string Message { get; init; } = Message;
}
