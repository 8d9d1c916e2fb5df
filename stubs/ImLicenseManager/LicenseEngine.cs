// Stand-in for ImLicenseManager.LicenseEngine of the maker's licence library (not served by any registry):
// the product numbers the licence manager is created for.
namespace ImLicenseManager
{
    public static class LicenseEngine
    {
        public const int PRODUCT_HELIUM_15 = 15;
    }
}
