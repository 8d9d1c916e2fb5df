/*
 * Exposes the user, conversation id and active view of the conversation stored in the current
 * request's HttpContext Items, and forwards client events to it. Every member re-reads that item
 * on each access and throws McpException when the request carries no conversation.
 */
using Microsoft.AspNetCore.Http;
using ModelContextProtocol;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>Reads the <see cref="AiConversation"/> that the current request carries.</summary>
public sealed class AiToolContext(IHttpContextAccessor httpContextAccessor) : IAiToolContext
{
    private AiConversation Conversation => httpContextAccessor.HttpContext?.Items["Helium.AiConversation"] as AiConversation
                                           ?? throw new McpException("No active conversation.");

    public int UserId => Conversation.UserId;

    public Guid ConversationId => Conversation.Id;

    public AiActiveView ActiveView => Conversation.ActiveView;

    public void PublishClientEvent(AiStreamEvent clientEvent)
        => Conversation.PublishClientEvent(clientEvent);
}
