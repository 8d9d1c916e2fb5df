/*
 * Declares a single void check, ThrowIfNotPremium.
 */
namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IPremiumVersionValidator
{
    void ThrowIfNotPremium();
}
