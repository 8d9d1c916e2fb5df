/*
 * Declares starting, stopping, running state and endpoint Uri of a server host.
 */
using System.Threading.Tasks;

namespace Helium.Business.Interfaces
{
    public interface IMcpServerHost
    {
        Task<bool> StartAsync();
        Task StopAsync();
        bool IsRunning { get; }
        System.Uri Endpoint { get; }
    }
}
