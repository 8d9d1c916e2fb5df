
/*
 * Defines the categories a database failure is sorted into, and the exception that carries one
 * category plus an optional numeric error code.
 */
namespace Helium.App.Dal.Exceptions
{
    public enum DbErrorType
    {
        /// <summary>
        /// Unknown is 0, the value an unset DbErrorType holds.
        /// </summary>
        Unknown = 0,
        AccessDenied = 1,
        NoHeliumDatabase = 2,
        InstanceNotFound = 3,
        ServerNotFound = 4,
        DatabaseNotFound = 5,
        UnknownWithErrorCode = 6
    }

    public class HeliumDbException : Exception
    {
        /// <summary>
        /// This overload leaves ErrorCode at 0.
        /// </summary>
        public HeliumDbException(string message, DbErrorType errorType, Exception innerException) : base(message,
            innerException)
        {
            ErrorType = errorType;
        }

        public HeliumDbException(string message, DbErrorType errorType, int errorCode,
            Exception innerException) : base(message, innerException)
        {
            ErrorType = errorType;
            ErrorCode = errorCode;
        }

        public DbErrorType ErrorType { get; set; }
        public int ErrorCode { get; set; }
    }
}
