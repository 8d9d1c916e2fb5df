/*
 * Sends named events and exceptions, each with string key-value properties, for telemetry.
 */
using System;
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces
{
    public interface IImTelemetryClient
    {
        void TrackEvent(string key, Dictionary<string, string> props);

        void TrackError(Exception exception, Dictionary<string, string> props);
    }
}
