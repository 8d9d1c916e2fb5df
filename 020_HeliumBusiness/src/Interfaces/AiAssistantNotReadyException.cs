namespace Helium.Business.Interfaces;

public sealed class AiAssistantNotReadyException : Exception
{
    /// <summary>
    /// Tells the caller what must be provided before the assistant can start.
    /// </summary>
    public AiNotReadyReason Reason { get; }
}
