/*
 * Carries out or drops a tag proposal on a user's behalf. ApplyAsync runs its premium and
 * permission checks, fetches the proposal from the store by user and id, and writes the proposal's
 * batched tag requests through the track service. It then runs the proposal's direct writes, logs
 * the totals and leaves a note in the proposal's conversation. Discard fetches the proposal the
 * same way and only leaves a note.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Exceptions;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;

namespace Helium.Api.Common.Ai;

/// <summary>
/// <inheritdoc cref="IAiTagProposalService"/>
/// </summary>
public sealed class AiTagProposalService : IAiTagProposalService
{
    private readonly IAiTagProposalStore _proposalStore;
    private readonly IAiConversationRegistry _registry;
    private readonly ITrackService _trackService;
    private readonly IUserService _userService;
    private readonly IPremiumVersionValidator _premiumVersionValidator;
    private readonly IImLog _log;

    /// <summary>
    /// Creates a new instance of <see cref="AiTagProposalService"/>.
    /// </summary>
    public AiTagProposalService(IAiTagProposalStore proposalStore,
                                IAiConversationRegistry registry,
                                ITrackService trackService,
                                IUserService userService,
                                IPremiumVersionValidator premiumVersionValidator,
                                IImLog log)
    {
        _proposalStore = proposalStore;
        _registry = registry;
        _trackService = trackService;
        _userService = userService;
        _premiumVersionValidator = premiumVersionValidator;
        _log = log;
    }

    /// <inheritdoc/>
    public async Task<AiTagProposalApplyResult> ApplyAsync(int userId, Guid proposalId)
    {
        // Both checks run before the store is touched, so a refused user never reaches the
        // proposal.
        _premiumVersionValidator.ThrowIfNotPremium();

        if (!_userService.GetUserPermissions(userId).CanEditTagsAndAlbumCollections)
            throw new UnauthorizedAccessException("This user is not allowed to edit tags.");

        var proposal = _proposalStore.Take(userId, proposalId)
            ?? throw new NotFoundException($"Proposal {proposalId} was not found.");

        // Batched tag requests are written first; the direct writes below follow, awaited one at a
        // time in their given order.
        foreach (var request in proposal.ToRequests())
            _trackService.UpdateTags(request);

        foreach (var (change, apply) in proposal.DirectWrites())
            await apply(_trackService, change.TrackId, change.NewValue);

        _log.Info($"[AI] Applied tag proposal {proposal.Id}: {proposal.Changes.Count} change(s) on {proposal.TrackCount} track(s).");

        // Tell the model its proposal was carried out.
        _registry.Get(userId, proposal.ConversationId)?.AddNote(
            $"the user applied your tag proposal; {proposal.Changes.Count} change(s) on {proposal.TrackCount} track(s) were written.");

        // The result reports the same counts that were logged and noted.
        return new AiTagProposalApplyResult(proposal.TrackCount, proposal.Changes.Count);
    }

    /// <inheritdoc/>
    public void Discard(int userId, Guid proposalId)
    {
        // Unlike ApplyAsync, this path has no premium or permission check; it needs only that the
        // proposal be found for this user.
        var proposal = _proposalStore.Take(userId, proposalId)
            ?? throw new NotFoundException($"Proposal {proposalId} was not found.");

        // If no conversation is registered for this id, no note is added and the discard still
        // completes.
        _registry.Get(userId, proposal.ConversationId)?.AddNote(
            "the user discarded your tag proposal; nothing was written.");
    }
}
