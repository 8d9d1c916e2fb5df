using System.Collections.Concurrent;
using System.Linq;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Common.Ai.Tools;
using Helium.Api.Models.Interfaces.Services;

namespace Helium.Api.Common.Ai;

/// <summary>One field change for one track, with its current and its proposed value</summary>
public sealed record AiTagChange(int TrackId, string Track, string Field, string? OldValue, string? NewValue);

/// <summary>
/// A set of proposed tag changes awaiting DJ confirmation. Nothing is written to the library
/// until the WebUI confirms and calls the apply endpoint with this proposal's id.
/// </summary>
public sealed record AiTagProposal(Guid Id, int UserId, Guid ConversationId, DateTime CreatedUtc,
    IReadOnlyList<AiTagChange> Changes)
{
    public int TrackCount => Changes.Select(c => c.TrackId).Distinct().Count();

    /// <summary>
    /// One update request per affected track, carrying all of that track's changes at once.
    /// Tracks without a change that fits the request are left out.
    /// </summary>
    public IEnumerable<UpdateTrackTagsRequest> ToRequests()
    {
        // Grouping by track yields one request per track, so all of its fields are applied
        // together.
        return Changes.GroupBy(c => c.TrackId).Select(track =>
        {
            var request = new UpdateTrackTagsRequest {TrackIds = new List<int> {track.Key}};
            var any = false;

            foreach (var change in track)
            {
                var applier = AiTagFields.Find(change.Field)?.ApplyToRequest;
                if (applier is not null)
                {
                    applier(request, change.NewValue);
                    any = true;
                }
            }

            // Null entries are then filtered out by OfType, so tracks whose fields are all direct
            // writes produce no request.
            return any ? request : null;
        }).OfType<UpdateTrackTagsRequest>();
    }

    /// <summary>The changes whose field is written directly through the track service</summary>
    public IEnumerable<(AiTagChange Change, Func<ITrackService, int, string?, Task> Write)> DirectWrites()
    {
        // Changes whose field has a Write are yielded here; a field may also have an applier, so
        // callers must not assume the two sets are disjoint.
        foreach (var change in Changes)
        {
            var write = AiTagFields.Find(change.Field)?.Write;
            if (write is not null)
            {
                yield return (change, write);
            }
        }
    }
}

/// <summary>Holds pending proposals per user. In memory; expired proposals are ignored.</summary>
public interface IAiTagProposalStore
{
    void Add(AiTagProposal proposal);

    AiTagProposal? Get(int userId, Guid proposalId);

    /// <summary>Removes and returns the proposal (null when missing, expired or not the user's)</summary>
    AiTagProposal? Take(int userId, Guid proposalId);
}

public sealed class AiTagProposalStore : IAiTagProposalStore
{
    private static readonly TimeSpan Lifetime = TimeSpan.FromHours(1);

    private readonly ConcurrentDictionary<Guid, AiTagProposal> _proposals = new();

    public void Add(AiTagProposal proposal)
    {
        // Expired proposals are only purged when another is added; until then Get and Take filter
        // them out.
        var cutoff = DateTime.UtcNow - Lifetime;
        foreach (var stale in _proposals.Values.Where(p => p.CreatedUtc < cutoff))
        {
            _proposals.TryRemove(stale.Id, out _);
        }

        // Indexer assignment replaces any proposal with the same id.
        _proposals[proposal.Id] = proposal;
    }

    public AiTagProposal? Get(int userId, Guid proposalId)
    {
        // A proposal belonging to another user is reported as missing, not as forbidden.
        return _proposals.TryGetValue(proposalId, out var proposal) && proposal.UserId == userId &&
            !IsExpired(proposal)
            ? proposal
            : null;
    }

    public AiTagProposal? Take(int userId, Guid proposalId)
    {
        var proposal = Get(userId, proposalId);
        // TryRemove makes Take single-use under concurrency: of two simultaneous calls, only the
        // one that removes the entry gets the proposal.
        return proposal is not null && _proposals.TryRemove(proposalId, out _) ? proposal : null;
    }

    private static bool IsExpired(AiTagProposal proposal)
    {
        // Example: created at 10:00 UTC, it expires just after 11:00 UTC.
        return proposal.CreatedUtc < DateTime.UtcNow - Lifetime;
    }
}
