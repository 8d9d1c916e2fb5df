using Helium.Abstractions.Types;
using Helium.Ai;

namespace Helium.Api.Common.Ai;

/// <summary>
/// What the endpoint persists for one turn once its context is secure.
/// </summary>
/// <remarks>
/// Turning a request into a session is not the turn's only failure point: a CLI process can still
/// die once the transcript is writing. Distinguishing the two matters because they deserve opposite
/// recovery—rebuilding a vanished session is safe, while remaking a lost provider context splits the
/// conversation into two states that nothing could ever reconcile.
/// </remarks>
/// <param name="History">Where the transcript is saved.</param>
/// <param name="Provider">The provider the conversation is running on, recorded with the transcript.</param>
/// <param name="ConnectionMode">
/// How the conversation connects, recorded with the transcript alongside the provider. A saved provider
/// state only means something to the connection mode that produced it, so resuming from it must check
/// both rather than the provider alone.
/// </param>
public sealed record AiTurnPersistence(IAiConversationHistory History, AiProvider Provider,
    AiConnectionMode ConnectionMode)
{
    /// <summary>
    /// Whether the session was resumed from a saved provider state that did not take, leaving the
    /// provider to catch up from the transcript instead.
    /// </summary>
    public bool ContextLost { get; init; }

    /// <summary>
    /// Starts a session with no resume state, for when one that should have restored context could not
    /// be read back; null once the session already has none.
    /// </summary>
    public Func<CancellationToken, Task<IAiChatSession>> StartWithoutContext { get; init; }
}
