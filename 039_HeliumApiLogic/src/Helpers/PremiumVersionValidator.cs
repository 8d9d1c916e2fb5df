/*
 * Guards premium-only actions: callers invoke ThrowIfNotPremium before the action, and it throws
 * PremiumRequiredException when the license manager reports no license, returning quietly
 * otherwise.
 */
using Helium.Api.Models.Exceptions;
using Helium.Api.Models.Interfaces.Services;
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Logic.Helpers
{
    public class PremiumVersionValidator : IPremiumVersionValidator
    {
        private readonly IImLicenseManager _imLicenseManager;

        public PremiumVersionValidator(IImLicenseManager imLicenseManager)
        {
            _imLicenseManager = imLicenseManager;
        }

        public void ThrowIfNotPremium()
        {
            if(! _imLicenseManager.IsLicensed)
                throw new PremiumRequiredException("Action is not allowed in the free version of Helium Streamer");
        }
    }
}
