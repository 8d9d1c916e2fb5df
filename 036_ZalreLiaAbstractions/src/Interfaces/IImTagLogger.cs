/*
 * Logging contract with four message levels, an Error overload that carries an exception, and
 * SetClassName to label the calling class.
 */
using System;

namespace ZalreLia.Abstractions.Interfaces
{
    public interface IImTagLogger
    {
        void Debug(string message);
        void Info(string message);
        void Trace(string message);
        void Error(string message);
        void Error(string message, Exception exception);
        void SetClassName(string className);
    }
}
