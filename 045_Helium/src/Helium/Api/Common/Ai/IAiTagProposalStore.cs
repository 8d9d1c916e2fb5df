namespace Helium.Api.Common.Ai;

/// <summary>
/// Keeps previewed AI tag edits server-side for a short lifetime. The browser
/// can display and apply the preview, but it cannot inject the tag changes.
/// </summary>
public interface IAiTagProposalStore
{
    void Add(AiTagProposal proposal);

    /// <summary>
    /// Get leaves the proposal stored for display; Take removes it, so applying it twice cannot run
    /// the edit again.
    /// </summary>
    AiTagProposal Get(int userId, Guid proposalId);

    AiTagProposal Take(int userId, Guid proposalId);
}
