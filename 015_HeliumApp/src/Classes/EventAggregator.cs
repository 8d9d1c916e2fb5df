/*
 * Routes published events to the handlers registered for their type and runs every handler on the
 * dispatcher captured when the aggregator was built. Subscriptions are stored in one list per
 * event type. Each list is locked for add, remove and snapshot, so publishing loops over a copy
 * and handlers may subscribe or unsubscribe mid-publish. PublishAsync runs sync handlers in turn,
 * starts the async ones and awaits them together. Publish starts async handlers without waiting on
 * them.
 */
using System.Collections.Concurrent;
using System.Windows.Threading;

namespace Helium.App.Classes;

public class EventAggregator : IEventAggregator
{
    /// <summary>
    /// Keyed by the exact generic argument, so handlers for a base type or interface are not
    /// reached by a Publish with another TEvent.
    /// </summary>
    private readonly ConcurrentDictionary<Type, List<Subscription>> _subscriptions = new();
    /// <summary>
    /// Captured at construction, so handlers run on the thread that created the aggregator.
    /// Dispatcher.CurrentDispatcher makes a new dispatcher for a thread that has none.
    /// </summary>
    private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

    public void Subscribe<TEvent>(Action<TEvent> handler) => SubscribeInternal<TEvent>(handler, isAsync: false);
    public void SubscribeAsync<TEvent>(Func<TEvent, Task> handler) => SubscribeInternal<TEvent>(handler, isAsync: true);

    private void SubscribeInternal<TEvent>(Delegate handler, bool isAsync)
    {
        var eventType = typeof(TEvent);
        var subscription = new Subscription { Handler = handler, IsAsync = isAsync };
        
        // GetOrAdd stores only one list per type even under contention. The lock is needed because
        // List itself is not thread-safe.
        var list = _subscriptions.GetOrAdd(eventType, _ => new List<Subscription>());
        lock (list)
        {
            list.Add(subscription);
        }
    }

    public void Unsubscribe<TEvent>(Action<TEvent> handler) => UnsubscribeInternal<TEvent>(handler);
    public void UnsubscribeAsync<TEvent>(Func<TEvent, Task> handler) => UnsubscribeInternal<TEvent>(handler);

    private void UnsubscribeInternal<TEvent>(Delegate handler)
    {
        if (_subscriptions.TryGetValue(typeof(TEvent), out var subscriptions))
        {
            lock (subscriptions)
            {
                // Delegate equality compares method and target, so a new lambda with the same body
                // does not match. Every equal entry is removed, including duplicates.
                subscriptions.RemoveAll(h => h.Handler.Equals(handler));
            }
        }
    }

    public async Task PublishAsync<TEvent>(TEvent eventData)
    {
        if (_subscriptions.TryGetValue(typeof(TEvent), out var subscriptions))
        {
            List<Subscription> copy;
            // The snapshot lets handlers change subscriptions during the loop. Such changes apply
            // from the next publish.
            lock (subscriptions) { copy = subscriptions.ToList(); }

            var asyncTasks = new List<Task>();

            foreach (var sub in copy)
            {
                if (sub.IsAsync)
                {
                    // The cast holds because SubscribeAsync is the only path that sets IsAsync and
                    // it only accepts Func<TEvent, Task>.
                    var asyncHandler = (Func<TEvent, Task>)sub.Handler;
                    if (_dispatcher.CheckAccess())
                    {
                        asyncTasks.Add(asyncHandler(eventData));
                    }
                    else
                    {
                        // If it's async, we marshal the starting of the task to the UI thread
                        asyncTasks.Add(_dispatcher.InvokeAsync(() => asyncHandler(eventData)).Task.Unwrap());
                    }
                }
                else
                {
                    var syncHandler = (Action<TEvent>)sub.Handler;
                    if (_dispatcher.CheckAccess())
                    {
                        syncHandler(eventData);
                    }
                    else
                    {
                        // Invoke blocks until the handler finishes on the dispatcher thread, so
                        // sync handlers still run one at a time in subscription order.
                        _dispatcher.Invoke(() => syncHandler(eventData));
                    }
                }
            }

            // Wait for all async handlers to complete
            await Task.WhenAll(asyncTasks);
        }
    }
    
    public void Publish<TEvent>(TEvent eventData)
    {
        if (!_subscriptions.TryGetValue(typeof(TEvent), out var subscriptions))
            return;

        List<Subscription> copy;
        lock (subscriptions)
        {
            copy = subscriptions.ToList();
        }

        foreach (var sub in copy)
        {
            if (sub.IsAsync)
            {
                var asyncHandler = (Func<TEvent, Task>)sub.Handler;

                if (_dispatcher.CheckAccess())
                {
                    // The returned task is dropped, so Publish can return before the handler
                    // completes and a fault in it is not observed here.
                    asyncHandler(eventData);
                }
                else
                {
                    _dispatcher.InvokeAsync(() => asyncHandler(eventData)).Task.Unwrap();
                }
            }
            else
            {
                var syncHandler = (Action<TEvent>)sub.Handler;

                if (_dispatcher.CheckAccess())
                {
                    syncHandler(eventData);
                }
                else
                {
                    _dispatcher.Invoke(() => syncHandler(eventData));
                }
            }
        }
    }

    /// <summary>
    /// Pairs a handler with whether it returns a Task. IsAsync picks the delegate type the publish
    /// loops cast to.
    /// </summary>
    private class Subscription
    {
        public Delegate Handler { get; set; } = null!;
        public bool IsAsync { get; set; }
    }
}
