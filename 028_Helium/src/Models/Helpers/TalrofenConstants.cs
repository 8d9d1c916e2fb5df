/*
 * Groups fixed values used elsewhere, such as a minimum text length, timer and count settings, API
 * and client identification strings, the DISABLED_CTRL_ALPHA value and a font family name.
 */
namespace Helium.Models.Helpers
{
    public class TalrofenConstants
    {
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
