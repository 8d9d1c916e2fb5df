namespace Helium.Api.Common.Ai;

/// <summary>
/// The outcome of applying proposed tag changes to the library.
/// </summary>
/// <param name="TracksUpdated">How many tracks were updated.</param>
/// <param name="ChangesWritten">How many tag changes were written.</param>
public sealed record AiTagProposalApplyResult(int TracksUpdated, int ChangesWritten);
