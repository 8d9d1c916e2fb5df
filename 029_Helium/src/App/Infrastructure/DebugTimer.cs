using System;

namespace Helium.App.Infrastructure;

/// <summary>
/// Every member here has an empty body, so timing, stamping and disposal never record or log
/// anything.
/// </summary>
public class DebugTimer : IDisposable
{
    /// <summary>
    /// Private, so Start is the only way to get an instance.
    /// </summary>
    DebugTimer( bool showStartMessage )
    {
    }

    /// <summary>
    /// Start a timer
    /// </summary>
    /// <param name="showStartMessage">Log to the debug listeners</param>
    public static DebugTimer Start( bool showStartMessage = false )
    {
        return new DebugTimer( showStartMessage );
    }

    /// <summary>
    /// Log a message
    /// </summary>
    /// <param name="message">Optional message to add to the end of the log</param>
    public void Stamp( string? message = null )
    {
    }

    public void Dispose()
    {
    }
}
