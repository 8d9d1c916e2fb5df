/*
 * Startup telemetry setup that also reports whether shutdown was requested and the
 * StartupExceptionReason for it.
 */
using Helium.App.Infrastructure.Exceptions;

namespace Helium.App.Infrastructure.Startup;

public interface ITelemetry
{
    void Init();
    bool ApplicationShutDownRequested { get; }
    StartupExceptionReason ApplicationShutDownReason { get; }
}
