/*
 * Exception carrying a StartupExceptionReason, which Telemetry records as the shutdown reason when
 * it goes unhandled.
 */
using System;

namespace Helium.App.Infrastructure.Exceptions;

public class StartupException : Exception
{
    public StartupException(StartupExceptionReason reason)
    {
        Reason = reason;
    }

    public StartupException(StartupExceptionReason reason, string message) : base(message)
    {
        Reason = reason;
    }

    public StartupExceptionReason Reason { get; set; }
}
