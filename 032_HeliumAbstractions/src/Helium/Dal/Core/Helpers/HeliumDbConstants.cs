/*
 * Holds the database version strings as compile-time constants, from 11.08 through 12.07, plus an
 * alias that names the current version.
 */
namespace Helium.Dal.Core.Helpers
{
    /// <summary>
    /// DB constants.
    /// </summary>
    public static class HeliumDbConstants
    {
        /// <summary>
        /// Every value is a two-digit major, a dot and a two-digit minor, so ordinal string
        /// comparison matches numeric order, e.g. "11.09" sorts before "11.10".
        /// </summary>
        public const string DB_VERSION_11_08 = "11.08";

        public const string DB_VERSION_11_09 = "11.09";

        public const string DB_VERSION_11_10 = "11.10";

        public const string DB_VERSION_11_11 = "11.11";

        public const string DB_VERSION_11_12 = "11.12";

        public const string DB_VERSION_11_13 = "11.13";

        public const string DB_VERSION_11_14 = "11.14";

        public const string DB_VERSION_11_15 = "11.15";

        public const string DB_VERSION_12_00 = "12.00";

        public const string DB_VERSION_12_01 = "12.01";

        public const string DB_VERSION_12_02 = "12.02";

        public const string DB_VERSION_12_03 = "12.03";

        public const string DB_VERSION_12_04 = "12.04";

        public const string DB_VERSION_12_05 = "12.05";

        public const string DB_VERSION_12_06 = "12.06";

        /// <summary>
        /// DB_CURRENT_VERSION aliases this constant, so a newer version needs its own constant and
        /// the alias moved to it.
        /// </summary>
        public const string DB_VERSION_12_07 = "12.07";

        /// <summary>
        /// The current database version.
        /// </summary>
        public const string DB_CURRENT_VERSION = DB_VERSION_12_07;
    }
}
