/*
 * Guards premium-only actions by throwing when the license manager reports no license.
 */
using Helium.Api.Models.V4.Interfaces.Services;
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Logic.V4.Helpers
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
            if (!_imLicenseManager.IsLicensed)
            {
                // A plain Exception is thrown, so callers cannot catch this case by a narrower
                // type.
                throw new Exception("Action is not allowed in the free version of Helium Streamer");
            }
        }
    }
}
