/*
 * Startup expiry check that returns nothing to its caller.
 */
namespace Helium.App.Infrastructure.Startup;

public interface IBetaExpiration
{
    void CheckAppExpired();
}
