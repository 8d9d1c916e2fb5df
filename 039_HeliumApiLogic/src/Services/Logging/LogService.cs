/*
 * Forwards log calls to the static Serilog logger, with both Trace and Debug written at Debug
 * level. The Error overloads that take an exception can also pass it to the IExceptionLess
 * reporter; whether they do depends on the overload and its arguments.
 */
using System;
using System.Collections.Generic;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces;
using ZalreLia.Abstractions.Interfaces;
using Serilog;

namespace Helium.Api.Logic.Services.Logging
{
    public class LogService : IImLog, IImTagLogger
    {
        private readonly IExceptionLess _exceptionLess;

        public LogService(IExceptionLess exceptionLess)
        {
            _exceptionLess = exceptionLess;
        }

        public void Trace(string message)
        {
            Log.Debug(message);
        }

        /// <summary>
        /// The lines go to the shared Serilog logger, which carries no class name.
        /// </summary>
        public void SetClassName(string className)
        {
        }

        public void Debug(string message)
        {
            Log.Debug(message);
        }

        public void Info(string message)
        {
            Log.Information(message);
        }

        public void Warning(string message)
        {
            Log.Warning(message);
        }

        public void Error(string message)
        {
            Log.Error(message);
        }

        /// <summary>
        /// Delegates to the three-argument overload with report false, so the exception is logged
        /// but not reported.
        /// </summary>
        public void Error(string message, Exception exception)
        {
            this.Error(message, exception, false);
        }

        /// <summary>
        /// With report true the exception is also sent to the reporter with null properties. The
        /// exception is always written to Serilog first.
        /// </summary>
        public void Error(string message, Exception exception, bool report = false)
        {
            Log.Error(exception, message);
            if (report)
            {
                _exceptionLess.CreateException(exception, null);
            }
        }

        /// <summary>
        /// This overload always reports the exception and attaches the given properties, unlike the
        /// overload with the report flag.
        /// </summary>
        public void Error(string message, Exception exception, Dictionary<string, string> props)
        {
            Log.Error(exception, message);
            _exceptionLess.CreateException(exception, props);
        }
    }
}
