/*
 * Exception carrying an AiNotReadyReason, which also appears in its message text.
 */
namespace Helium.Business.Interfaces;

public sealed class AiAssistantNotReadyException : Exception
{
    public AiNotReadyReason Reason { get; }

    public AiAssistantNotReadyException(AiNotReadyReason reason)
        : base($"The assistant is not ready: {reason}.")
    {
        Reason = reason;
    }
}
