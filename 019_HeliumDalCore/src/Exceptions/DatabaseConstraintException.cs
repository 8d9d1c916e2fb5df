namespace Helium.Dal.Core.Exceptions;

/// <summary>
/// Thrown when a database constraint violation is encountered.
/// </summary>
public sealed class DatabaseConstraintException : Exception
{
    /// <summary>
    /// The SQL command that triggered the constraint violation.
    /// </summary>
    public string Sql { get; }

    /// <summary>
    /// Creates a new DatabaseConstraintException
    /// </summary>
    /// <param name="sql">The SQL that caused the constraint violation</param>
    /// <param name="inner">The original constraint exception from the database driver</param>
    public DatabaseConstraintException(string sql, Exception inner)
        : base($"Database constraint violation: {inner.Message}", inner)
    {
        Sql = sql;
    }
}
