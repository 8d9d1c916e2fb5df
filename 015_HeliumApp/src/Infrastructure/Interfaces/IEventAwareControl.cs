/*
 * Contract for controls that attach their event subscriptions through a separate call.
 */
namespace Helium.App.Infrastructure.Interfaces;

public interface IEventAwareControl
{
    void SubscribeToEvents();
}
