/*
 * Init takes the arguments and returns a bool; TryReleaseSemaphore is the paired release call.
 */
namespace Helium.App.Infrastructure.Startup;

public interface ISingleInstanceApp
{
    bool Init(string[] arguments);
    void TryReleaseSemaphore();
}
