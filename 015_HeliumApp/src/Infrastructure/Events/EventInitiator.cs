/*
 * Marks where an event came from: Helium, which is zero and the default, or HeliumRemote.
 */
namespace Helium.App.Infrastructure.Events;

public enum EventInitiator
{
    Helium,
    HeliumRemote
}
