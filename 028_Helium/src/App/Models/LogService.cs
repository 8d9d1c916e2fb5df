/*
 * Writes log messages through one named NLog logger and sends errors to a telemetry client. Each
 * construction points the shared NLog file target named "logfile" at a logs folder under the app
 * root. Every public overload ends in the private Log method. Log adds an optional class-name
 * prefix and drops Debug and Trace unless extended logging is on. It also folds any extra
 * properties into a wrapping exception and passes Error and Fatal calls to telemetry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Helium.App.Models.Helpers;
using Helium.Abstractions.Interfaces;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Helium.App.Models
{
    public class LogService : ILog
    {
        private readonly IImTelemetryClient _imTelemetryClient;
        private readonly Logger _logger;
        private const string LOG_NAME = "MyLogger";

        public LogService(IImTelemetryClient imTelemetryClient)
        {
            _imTelemetryClient = imTelemetryClient;

            this._logger = LogManager.GetLogger(LOG_NAME);

            // Runs on every construction and changes the global NLog configuration, so every
            // logger that writes to that target moves with it.
            RemapFilename();
        }

        static void RemapFilename()
        {
             // For example, a log filename of app.log gives <app root>/logs/app.log.
             string newPath = Path.Combine(TalrofenHelpers.AppRootFolder, "logs",HeliumGlobal.Instance.LogFilename);

        // Access the entire configuration object using the public getter.
        LoggingConfiguration? config = NLog.LogManager.Configuration; 
        
        // If there is no NLog configuration or no file target with that name, the path stays as it
        // was and nothing is thrown.
        if (config != null)
        {
            // 1. Find the target by its name.
            FileTarget?  fileTarget = config.FindTargetByName("logfile") as FileTarget;

            // 2. If the FileTarget is found, set its new file path.
            if (fileTarget != null)
            {
                fileTarget.FileName = newPath;

                // 3. Apply the updated configuration object back to the LogManager.
                NLog.LogManager.Configuration = config;
            }
        }
        }


        private string _className;

        /// <summary>
        /// Messages written after this start with "className:" (the older logger's form).
        /// </summary>
        public void SetClassName(string className) => _className = className;

        public void Error(string message, bool report = false) => Error(message, null, report);

        public void Error(string message, Exception exception) => Error(message, exception, false);

        public void Trace(string message) => Log(LogLevel.Trace, message);

        public void Debug(string message) => Log(LogLevel.Debug, message);

        public void Info(string message) => Log(LogLevel.Info, message);

        public void Warning(string message) => Log(LogLevel.Warn, message);

        public void Error(string message) => Error(message, null);

        public void Error(string message, Exception exception, bool report = false) => Error(message, exception, null);

        public void Error(string message, Exception exception, Dictionary<string, string> props)
        {
            Log(LogLevel.Error, message, exception, props);
        }

        private void Log(LogLevel logLevel, string message, Exception exception = null, Dictionary<string, string> props = null)
        {
            if (ShouldLogToFile(logLevel))
            {
                // After SetClassName("Player"), Info("started") gives the message
                // "Player:started"; with no class name the message is used unchanged.
                var logEvent = new LogEventInfo(logLevel, LOG_NAME, _className == null ? message : _className + ":" + message);

                if (exception != null)
                {
                    // Properties reach the file entry only when an exception exists. They become
                    // the message of a new outer exception, one line per key, and the original
                    // exception becomes its inner exception.
                    if (props?.Count > 0)
                    {
                        var buffer = new StringBuilder();
                        _ = buffer.AppendLine("Properties:");
                        foreach (var kvp in props)
                        {
                            _ = buffer.AppendLine($"  {kvp.Key} : {kvp.Value}");
                        }
                        exception = new Exception(buffer.ToString(), exception);
                    }

                    logEvent.Exception = exception;                    
                }

                // Passing LogService as the wrapper type lets NLog report the caller's location
                // instead of this class.
                _logger.Log(typeof(LogService), logEvent);
            }

            // Telemetry always gets a new exception built from the message. It wraps the given
            // exception, including any properties wrapper added above, or wraps nothing when there
            // is none.
            if (logLevel == LogLevel.Error || logLevel == LogLevel.Fatal)
            {                
                _imTelemetryClient.TrackError(WrapWithMessage(exception, message), props);
            }
        }

        /// <summary>
        /// Info, Warn, Error and Fatal always pass; Debug and Trace pass only while extended
        /// logging is on.
        /// </summary>
        private static bool ShouldLogToFile(LogLevel logLevel)
            => (logLevel != LogLevel.Debug && logLevel != LogLevel.Trace) || HeliumGlobal.Instance.ExtendedLogging;

        private static string DebugLogFormat(LogLevel logLevel, string message) => $"[{logLevel.ToString().ToUpper()}] {message}";

        private static Exception WrapWithMessage(Exception exception, string message) => new Exception(message, exception);
    }
}
