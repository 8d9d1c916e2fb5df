/*
 * Publish/subscribe keyed by event type, with synchronous and task-returning forms of subscribe,
 * unsubscribe and publish.
 */
namespace Helium.App.Classes;

public interface IEventAggregator
{
	void Subscribe<TEvent>(Action<TEvent> handler);
	void SubscribeAsync<TEvent>(Func<TEvent, Task> handler);
	void Unsubscribe<TEvent>(Action<TEvent> handler);
	void UnsubscribeAsync<TEvent>(Func<TEvent, Task> handler);
	void Publish<TEvent>(TEvent eventData);
	Task PublishAsync<TEvent>(TEvent eventData);
}
