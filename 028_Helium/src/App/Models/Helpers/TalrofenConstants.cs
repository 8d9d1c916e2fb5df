/*
 * Shared constants: a minimum text length, a dispatch timer length, a suggested album count, an
 * API key and secret, a client name and version, an alpha for disabled controls, and a font family
 * name.
 */
namespace Helium.App.Models.Helpers
{
    public class TalrofenConstants
    {
        // Constants
        public const int MIN_TEXT_LENGTH = 3;
        public const int DISPATCHTIMER_LEN = 650;
        public const int SUGGESTED_ALBUMS_COUNT = 50;

        public const string API_KEY = "YOUR_API_KEY";
        public const string API_SECRET = "YOUR_API_SECRET";

        public const string CLIENT_NAME = "hmm";
        public const string CLIENT_VERSION = "0.1";
        public const double DISABLED_CTRL_ALPHA = 0.4;
        public const string FontFamilyName = "Arial";
    }
}
