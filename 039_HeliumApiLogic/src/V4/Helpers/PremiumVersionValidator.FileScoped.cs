/*
 * Guards premium-only actions: ThrowIfNotPremium throws a plain Exception when the injected
 * license manager reports the install as unlicensed, and returns otherwise.
 */
using Helium.Api.Models.V4.Interfaces.Services;
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Logic.V4.Helpers;

public class PremiumVersionValidator : IPremiumVersionValidator
{
    private readonly IImLicenseManager _imLicenseManager;

    public PremiumVersionValidator(IImLicenseManager imLicenseManager)
    {
        _imLicenseManager = imLicenseManager;
    }

    public void ThrowIfNotPremium()
    {
        if (!_imLicenseManager.IsLicensed)
        {
            throw new Exception("Action is not allowed in the free version of Helium Streamer");
        }
    }
}
