/*
 * Event payloads for page navigation and for web radio channel and stream metadata changes; the
 * navigation events use init-only properties, so their values are fixed once the event is built.
 */
using Helium.App.Models.Types;
using Helium.Abstractions.Types;

namespace Helium.App.Infrastructure.Events
{
    public class NavigationEvent : BaseEvent
    {
        public ViewTypes PreviousPage { get; init; }
        public ViewTypes NewPage { get; init; }
        public NavigationRequest Request { get; init; }
        /// <summary>
        /// Nullable, unlike the other page values, so this one may be left unset.
        /// </summary>
        public ViewTypes? OriginatingPage { get; init; }
    }

    public class NavigationCompletedEvent : BaseEvent
    {
        public ViewTypes NewPage { get; init; }
    }

}


// RADIO
namespace Helium.App.Infrastructure.Events
{
    public class WebRadioChannelCreatedEvent : BaseEvent
    {
    }

    public class WebRadioChannelUpdatedEvent : BaseEvent
    {
    }

    public class WebRadioChannelRemovedEvent : BaseEvent
    {
    }

    public class StreamMetaDataReceivedEvent : BaseEvent
    {
    }
}
