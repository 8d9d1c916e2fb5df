/*
 * Holds per-database connection settings for MySQL, SQLite and PostgreSQL, where each pool size
 * defaults to 100, each timeout to 60, and pooling stays on unless disabled.
 */
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Dal.Core
{
    public class StreamerConnectionProps : IConnectionProps
    {
        /// <summary>
        /// Has no setter and always returns true, so licensing cannot be switched off through this
        /// type.
        /// </summary>
        public bool UseLicense { get => true; }
        public bool ValidateConnections { get; set; }
        public bool LocalFailover { get; set; }
        public int PingInterval { get; set; }
        public bool DisablePooling { get; set; }
        public bool MySqlDisablePooling { get; set; }
        public bool SQLiteDisablePooling { get; set; }
        public bool IsCreate { get; set; }

        /// <summary>
        /// Only MySQL has a compression switch, and it starts enabled.
        /// </summary>
        public bool CompressMySqlData { get; set; } = true;
        public int SQLiteMaxPools { get; set; } = 100;
        public int MySqlMaxPools { get; set; } = 100;
        public int SQLiteTimeout { get; set; } = 60;
        public int MySqlTimeout { get; set; } = 60;

        public bool PostgreDisablePooling { get; set; }
        public int PostgreMaxPools { get; set; } = 100;
        public int PostgreTimeout { get; set; } = 60;
    }
}
