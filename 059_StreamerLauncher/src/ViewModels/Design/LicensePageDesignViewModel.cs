/*
 * Fixed designer values: always reports licensed, with a constant version string.
 */
namespace Streamer.Launcher.ViewModels.Design
{
    public class LicensePageDesignViewModel
    {
        public LicensePageDesignViewModel()
        {
        }

        public bool IsLicensed => true;
        public string ApplicationVersion => "3.1.0.1077";
    }
}
