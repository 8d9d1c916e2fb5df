/*
 * Turns a SQL Server, MySQL or SQLite DbException into a HeliumDbException with a category, a
 * message and an error code. Each provider branch switches on its own error number, and numbers it
 * does not recognise become UnknownWithErrorCode. Any other DbException type becomes Unknown with
 * no code. The original exception is always kept as the inner exception.
 */
using Microsoft.Data.Sqlite;
using Microsoft.Data.SqlClient;
using MySqlConnector;
using Helium.App.Dal.Exceptions;
using System.Data.Common;

namespace Helium.App.Dal.Extensions;

public static class DbExceptionExtensions
{
    /* internal SQL Server exception codes */
    private const int SQL_SERVER_ERROR_CODE_ACCESS_DENIED = 4060;
    private const int SQL_SERVER_ERROR_CODE_TABLE_NOT_FOUND = 208;
    private const int SQL_SERVER_ERROR_CODE_INVALID_LOGIN = 18456;
    private const int SQL_SERVER_ERROR_CODE_INSTANCE_NOT_FOUND = -1;
    private const int SQL_SERVER_ERROR_CODE_SERVER_NOT_FOUND = 53;
    
    /* internal MySql exception codes */
    private const int MY_SQL_ERROR_CODE_UNKNOWN_HOST = 1042;
    private const int MY_SQL_ERROR_CODE_ACCESS_DENIED = 1045;
    private const int MY_SQL_ERROR_CODE_TABLE_NOT_FOUND = 1146;
    
    public static HeliumDbException ToHeliumDbException(this DbException exception)
    {
        switch (exception)
        {
            // The pattern matches pick the branch by the exception's runtime type; a type matching
            // none of the three reaches the default case.
            case SqlException sqlEx:
                switch (sqlEx.Number)
                {
                    // For example, a SqlException with Number 53 returns ServerNotFound with
                    // ErrorCode 53.
                    case SQL_SERVER_ERROR_CODE_INSTANCE_NOT_FOUND:
                        return new HeliumDbException("Instance not found.", DbErrorType.InstanceNotFound, sqlEx.Number, sqlEx);
                    case SQL_SERVER_ERROR_CODE_SERVER_NOT_FOUND:
                        return new HeliumDbException("Server not found.", DbErrorType.ServerNotFound, sqlEx.Number, sqlEx);
                    case SQL_SERVER_ERROR_CODE_ACCESS_DENIED:
                        return new HeliumDbException("Access to the database was denied.", DbErrorType.AccessDenied, sqlEx.Number, sqlEx);
                    case SQL_SERVER_ERROR_CODE_TABLE_NOT_FOUND:
                        // A missing table is taken to mean the Helium schema is absent, hence
                        // NoHeliumDatabase rather than a generic error.
                        return new HeliumDbException("Could not find one of the needed database tables.", DbErrorType.NoHeliumDatabase, sqlEx.Number, sqlEx);
                    // An invalid login shares the AccessDenied category with code 4060, and
                    // ErrorCode still tells the two apart.
                    case SQL_SERVER_ERROR_CODE_INVALID_LOGIN:
                        return new HeliumDbException("Invalid login.", DbErrorType.AccessDenied, sqlEx.Number, sqlEx);
                    default:
                        return new HeliumDbException("An unknown SQL Server exception occurred.", DbErrorType.UnknownWithErrorCode, sqlEx.Number, sqlEx);
                }
            case MySqlException mySqlEx:
                switch (mySqlEx.Number)
                {
                    // An unknown MySQL host is reported under InstanceNotFound, the category SQL
                    // Server uses for a missing instance.
                    case MY_SQL_ERROR_CODE_UNKNOWN_HOST:
                        return new HeliumDbException("Unknown host was provided.", DbErrorType.InstanceNotFound, mySqlEx.Number, mySqlEx);
                    case MY_SQL_ERROR_CODE_TABLE_NOT_FOUND:
                        return new HeliumDbException("Could not find one of the needed database tables.", DbErrorType.NoHeliumDatabase, mySqlEx.Number, mySqlEx);
                    default:
                        // For any other outer number, including 1045, the decision moves to an
                        // inner MySqlException; without one the result is UnknownWithErrorCode.
                        if (mySqlEx.InnerException is not MySqlException innerMySqlEx)
                        {
                            return new HeliumDbException("An unknown MySql exception occurred.", DbErrorType.UnknownWithErrorCode, mySqlEx.Number, exception);
                        }
                        // Only the inner number chooses the category, while ErrorCode still
                        // records the outer number. An outer number with no case of its own over
                        // an inner 1045 yields AccessDenied tagged with that outer number.
                        switch (innerMySqlEx.Number)
                        {
                            case MY_SQL_ERROR_CODE_ACCESS_DENIED:
                                return new HeliumDbException("Access was denied.", DbErrorType.AccessDenied, mySqlEx.Number, exception);
                            case MY_SQL_ERROR_CODE_TABLE_NOT_FOUND:
                                return new HeliumDbException("Could not find one of the needed database tables.", DbErrorType.NoHeliumDatabase, mySqlEx.Number, exception);
                            default:
                                return new HeliumDbException("An unknown MySql exception occurred.", DbErrorType.UnknownWithErrorCode, mySqlEx.Number, exception);
                        }
                }
            // SQLite results carry HResult as ErrorCode; SqliteErrorCode is used only to choose
            // the case.
            case SqliteException sqliteException:
                // A code other than 14 is still classed DatabaseNotFound when the inner exception
                // is a FileNotFoundException; anything else becomes UnknownWithErrorCode.
                return sqliteException.SqliteErrorCode switch
                {
                    // Unable to open database file, meaning no Helium database found either.
                    14 => new HeliumDbException("Database file not found.", DbErrorType.DatabaseNotFound, sqliteException.HResult, sqliteException),
                    _ => exception.InnerException switch
                    {
                        FileNotFoundException _ => new HeliumDbException("Database file not found.", DbErrorType.DatabaseNotFound, sqliteException.HResult, sqliteException),
                        _ => new HeliumDbException("Unknown SQLite exception.", DbErrorType.UnknownWithErrorCode, sqliteException.HResult, sqliteException)
                    }
                };
            // Uses the constructor without a code, so ErrorCode stays 0.
            default:
                return new HeliumDbException("An unknown database exception occurred.", DbErrorType.Unknown, exception);
        }
    }
}
