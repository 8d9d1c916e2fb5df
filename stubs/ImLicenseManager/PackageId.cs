// Stand-in for ImLicenseManager.PackageId of the maker's licence library (not served by any registry):
// the package numbers the licence manager is created for.
namespace ImLicenseManager
{
    public static class PackageId
    {
        public const int Streamer = 10;
    }
}
