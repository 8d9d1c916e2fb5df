using System;

namespace Helium.Dal.Core.Exceptions
{
    /// <summary>
    /// Thrown when the active database user lacks the privileges required to perform
    /// a requested operation. Carries the SQL that was rejected.
    /// </summary>
    public sealed class DatabasePermissionException : Exception
    {
        public string Sql { get; }

        /// <summary>
        /// The message is built from inner.Message, so inner must not be null; the rejected SQL is
        /// kept separately in Sql.
        /// </summary>
        public DatabasePermissionException(string sql, Exception inner)
            : base($"Database permission denied: {inner.Message}", inner)
        {
            Sql = sql;
        }
    }
}
