/*
 * Records only warnings, as a list of strings, so tests can assert on what the converter warned
 * about. Every other log level and error overload is accepted and dropped.
 */
using System;
using System.Collections.Generic;
using Helium.Abstractions.Interfaces;

namespace Helium.Core.Utils.Win.Tests
{
    /// <summary>Keeps the warnings the converter logs.</summary>
    internal sealed class ListLog : IImLog
    {
        public List<string> Warnings { get; } = new List<string>();

        public void Trace(string message) { }
        public void Debug(string message) { }
        public void Info(string message) { }
        /// <summary>
        /// Appends in call order and keeps duplicates.
        /// </summary>
        public void Warning(string message) => Warnings.Add(message);
        public void Error(string message) { }
        public void Error(string message, Exception exception, bool report = false) { }
        public void Error(string message, Exception exception, Dictionary<string, string> props) { }
    }
}
