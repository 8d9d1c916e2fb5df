/*
 * Logging contract with levels from Trace to Error. The Error overloads can also carry an
 * exception, together with either a report flag (false by default) or a dictionary of extra
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace Helium.Abstractions.Interfaces
{
    public interface IImLog
    {
        void Trace(string message);
        
        void Debug(string message);

        void Info(string message);

        void Warning(string message);

        void Error(string message);

        void Error(string message, Exception exception, bool report = false);

        void Error(string message, Exception exception, Dictionary<string, string> props);
    }
}
