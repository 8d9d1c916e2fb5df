/*
 * Holds one shared compile-time constant, CONST_RELEASETYPE_COUNT, set to 19.
 */
namespace ZalreLia.Helpers
{
    public static class ZalreLiaConstants
    {
        public const int CONST_RELEASETYPE_COUNT = 19;
    }
}
