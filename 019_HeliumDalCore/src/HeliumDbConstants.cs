/*
 * Holds the database version strings as compile-time string constants; DB_CURRENT_VERSION names
 * the newest one, and DB_CURRENT_HMM_VERSION puts the product name in front of it.
 */
namespace Helium.Dal.Core
{
    /// <summary>
    /// Helium database constants, specifically database versions
    /// </summary>
    public static class HeliumDbConstants
    {
        public const string DB_VERSION_11_08 = "11.08";
        public const string DB_VERSION_11_09 = "11.09";
        public const string DB_VERSION_11_10 = "11.10";
        public const string DB_VERSION_11_11 = "11.11";
        public const string DB_VERSION_11_12 = "11.12";
        public const string DB_VERSION_11_13 = "11.13";
        public const string DB_VERSION_11_14 = "11.14";
        public const string DB_VERSION_11_15 = "11.15";
        public const string DB_VERSION_12_00 = "12.00";
        /// <summary>
        /// Pointing this alias at another version also changes DB_CURRENT_HMM_VERSION, which is
        /// built from it.
        /// </summary>
        public const string DB_CURRENT_VERSION = DB_VERSION_12_00;
        public const string DB_CURRENT_HMM_VERSION = "Helium Music Manager " + DB_CURRENT_VERSION;
    }
}
