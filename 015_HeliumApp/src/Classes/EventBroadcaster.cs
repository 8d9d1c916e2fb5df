using System;
using System.Collections.Generic;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Types;

namespace Helium.App.Classes;

/// <summary>
/// The older pages' event bus: pages and controls register once as listeners and every
/// broadcast reaches each of them through OnEvent, in the order they registered.
/// </summary>
public class EventBroadcaster
{
    private static readonly Lazy<EventBroadcaster> LazyInstance = new(() => new EventBroadcaster());
    private readonly List<IEventListener> _listeners = [];

    public static EventBroadcaster Instance => LazyInstance.Value;

    /// <summary>
    /// A listener registered twice still gets each event once.
    /// </summary>
    public void RegisterListenter(IEventListener listener)
    {
        lock (_listeners)
        {
            if (listener != null && !_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }
    }

    public void BroadcastEvent(EventTypes eventType, int value = -1)
    {
        Broadcast(listener => listener.OnEvent(eventType, value));
    }

    public void BroadcastEvent(EventTypes eventType, DateTime date)
    {
        Broadcast(listener => listener.OnEvent(eventType, date: date));
    }

    private void Broadcast(Action<IEventListener> send)
    {
        List<IEventListener> listeners;
        lock (_listeners)
        {
            listeners = [.. _listeners];
        }

        foreach (var listener in listeners)
        {
            send(listener);
        }
    }
}
