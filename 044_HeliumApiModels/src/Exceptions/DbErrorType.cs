/*
 * Enumerates kinds of database failure, from denied access to a missing server, instance or
 * database.
 */
namespace Helium.Api.Models.Exceptions;

public enum DbErrorType
{
    Unknown,
    AccessDenied,
    NoHeliumDatabase,
    InstanceNotFound,
    ServerNotFound,
    DatabaseNotFound,

    UnknownWithErrorCode,
}
