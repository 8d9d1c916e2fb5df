/*
 * Declares a guard that throws when the running version is not premium.
 */
namespace Helium.Api.Models.Interfaces.Services;

public interface IPremiumVersionValidator
{
    void ThrowIfNotPremium();
}
