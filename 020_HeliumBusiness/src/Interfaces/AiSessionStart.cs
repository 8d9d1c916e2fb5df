/*
 * Result of starting a chat session, with provider, connection mode and resumed flag.
 */
using Helium.Abstractions.Types;
using Helium.Ai;

namespace Helium.Business.Interfaces;

public sealed record AiSessionStart(
    IAiChatSession Session,
    AiProvider Provider,
    AiConnectionMode ConnectionMode,
    bool Resumed);
