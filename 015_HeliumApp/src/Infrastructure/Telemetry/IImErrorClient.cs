/*
 * Declares a contract for recording named events and exceptions with optional string properties.
 */
using System;
using System.Collections.Generic;

namespace Helium.App.Infrastructure.Telemetry;

public interface IImErrorClient
{
    void TrackEvent(string key);
    void TrackException(Exception ex, Dictionary<string, string>? props = null);
}
