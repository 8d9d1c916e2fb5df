using System;
using System.Collections.Generic;
using Helium.Abstractions.Interfaces;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.Api.Common
{
    /// <summary>
    /// Implements both IImLog and IImTagLogger with empty bodies, so any component given this
    /// instance logs nothing and never throws from a logging call.
    /// </summary>
    public class LogServiceDummy : IImLog, IImTagLogger
    {
        
        public void Debug(string message)
        {
        }
        public void Info(string message)
        {
        }

        public void Warning(string message)
        {
        }

        public void Trace(string message)
        {
        }

        public void Error(string message)
        {
        }

        public void Error(string message, Exception exception)
        {
           
        }
        public void Error(string message, Exception exception, bool report)
        {
        }
        public void Error(string message, Exception exception, Dictionary<string, string> props)
        {
        }

        public void SetClassName(string className)
        {
        }
    }
}
