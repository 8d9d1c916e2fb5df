/*
 * Carries audio analysis progress as a count of completed items out of a total.
 */
namespace Helium.App.Infrastructure.Events;

public class AudioAnalysisProgressEvent : BaseEvent
{
    public int Completed { get; init; }
    public int Total { get; init; }
}
