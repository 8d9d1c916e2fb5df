/*
 * Notifications for the music explorer, now playing, options and ColVol updates; only the refresh
 * event carries data, as a string-to-string payload dictionary.
 */
using System.Collections.Generic;

namespace Helium.App.Infrastructure.Events
{
    public class MusicExplorerNodesChangedEvent : BaseEvent
    {
    }

    public class UpdateNowPlayingEvent : BaseEvent
    {
    }

    public class RefreshMyComputerEvent : BaseEvent
    {
        public Dictionary<string, string> Payload { get; set; }
    }

    public class OptionsUpdatedEvent : BaseEvent
    {
    }

    public class ColVolUpdatedEvent : BaseEvent
    {
    }
}
