// Stand-in for ImLicenseManager.LicenseProfileCode of the maker's licence library (not served by any registry):
// the licence profile the Streamer launcher creates its licence manager for. The stand-in refuses every profile.
namespace ImLicenseManager
{
    public static class LicenseProfileCode
    {
        public const int IsMusicArrangerQuick = 12;
    }
}
