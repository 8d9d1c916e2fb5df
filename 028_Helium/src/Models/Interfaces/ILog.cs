using System;

namespace Helium.Abstractions.Interfaces
{
    /// <summary>
    /// The older logger (Helium.Models.LogService): messages are prefixed with the class name set
    /// by SetClassName; Error can also report the message beyond the log.
    /// </summary>
    public interface ILog
    {
        void SetClassName(string className);
        void Debug(string message);
        void Info(string message);
        void Trace(string message);
        void Error(string message, bool report = false);
        void Error(string message, Exception exception);
    }
}
