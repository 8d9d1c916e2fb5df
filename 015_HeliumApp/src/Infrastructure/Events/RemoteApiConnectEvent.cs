/*
 * Reports the remote API connection state; IsConnected starts as false.
 */
namespace Helium.App.Infrastructure.Events
{
    public class RemoteApiConnectEvent : BaseEvent
    {
        public bool IsConnected { get; set; } = false;
    }
}
