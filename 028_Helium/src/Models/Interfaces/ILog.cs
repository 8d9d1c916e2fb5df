using System;

namespace Helium.Abstractions.Interfaces
{
    /// <summary>
    /// The older logger interface: the current logger (IImLog) plus a class name that prefixes each
    /// message, and Error overloads that take a report flag or an exception alone.
    /// </summary>
    public interface ILog : IImLog
    {
        void SetClassName(string className);
        void Error(string message, bool report = false);
        void Error(string message, Exception exception);
    }
}
