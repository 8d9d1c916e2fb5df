namespace Helium.Api.Common.Ai;

/// <summary>
/// Validates and applies AI tagging previews using the same artist and album updaters as the metadata editor.
/// </summary>
public interface IAiTagProposalService
{
    /// <summary>
    /// Reuses the metadata editor updaters, so applied edits follow the same rules as manual edits.
    /// </summary>
    Task<AiTagProposalApplyResult> ApplyAsync(int userId, Guid proposalId);

    void Discard(int userId, Guid proposalId);
}
