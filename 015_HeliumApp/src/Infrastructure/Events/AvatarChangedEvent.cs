/*
 * Two events with no data, one for an avatar being removed and one for it changing.
 */
namespace Helium.App.Infrastructure.Events
{
    public class AvatarRemovedEvent: BaseEvent
    {
    }

    public class AvatarChangedEvent : BaseEvent
    {
    }
}
