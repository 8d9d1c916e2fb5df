/*
 * Wraps an NLog logger so each message is prefixed with a class name the caller sets, and points
 * the "logfile" file target at a file in the app root's logs folder. SetClassName stores the
 * prefix and repoints the target; each log method then builds a LogEventInfo and hands it to the
 * logger. Info writes only when extended logging is on, and one Error overload can also submit to
 * Exceptionless.
 */
using System;
using System.IO;
using Exceptionless;
using Helium.Abstractions.Interfaces;
using Helium.Models.Helpers;
using Helium.Utils.Extensions;
using NLog;
using NLog.Targets;

namespace Helium.Models
{
    public class LogService : ILog
    {
        #region Constructor/Destructor

        public LogService()
        {
            _logger = LogManager.GetLogger("MyLogger");
        }

        #endregion

        #region Declarations

        private readonly Logger _logger;
        private const string LOG_NAME = "MyLogger";
        private string className;
        private string logFilename = string.Empty;
        #endregion

        #region Public Methods

        public void SetClassName(string className)
        {
            this.className = className;
            remapFilename();
        }

        private void remapFilename()
        {
           var f = LogManager.Configuration.FindTargetByName("logfile") as FileTarget;
            // The file name comes from the global LogFilename, not from className, so every
            // instance points the shared target at the same file.
            var n = Path.Combine(TalrofenHelpers.AppRootFolder, "logs",HeliumGlobal.Instance.LogFilename);
            f.FileName = n;
        }

        public void Debug(string message)
        { 
            // With className "Sync" and message "done" the text is "Sync:done"; before
            // SetClassName, className is null and the text starts with ":".
            var l = new LogEventInfo(LogLevel.Debug, LOG_NAME, className + ":" + message);
            // Passing this class as the wrapper type lets NLog report the caller above it as the
            // log source.
            _logger.Log(typeof(LogService), l);
        }

        public void Info(string message)
        {
            if (HeliumGlobal.Instance.ExtendedLogging)
            {
                var l = new LogEventInfo(LogLevel.Info, LOG_NAME, className + ":" + message);
                _logger.Log(typeof(LogService), l);
            }
        }

        public void Trace(string message)
        {
            var l = new LogEventInfo(LogLevel.Trace, LOG_NAME, className + ":" + message);
            _logger.Log(typeof(LogService), l);
        }

        public void Error(string message, bool report = false)
        {
            var l = new LogEventInfo(LogLevel.Error, LOG_NAME, className + ":" + message);
            _logger.Log(typeof(LogService), l);
            // Only the raw message, without the class-name prefix, goes to Exceptionless.
            if (report) { ExceptionlessClient.Default.SubmitLog(message, Exceptionless.Logging.LogLevel.Error); }
        }

        
        public void Error(string message, Exception exception)
        {
            var l = new LogEventInfo(LogLevel.Error, LOG_NAME, className + ":" + message);
            l.Exception = exception;
            _logger.Log(typeof(LogService), l);
        }

        #endregion
    }
}
