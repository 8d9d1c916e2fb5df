// Stand-in for the Exceptionless client: reporting of errors and feature use. Plain: events are
// built as the callers ask but nothing is sent anywhere.
using System;
using System.Collections.Generic;

namespace Exceptionless
{
    public class ExceptionlessClient
    {
        public static ExceptionlessClient Default { get; } = new ExceptionlessClient();

        /// <summary>Would report that a feature was used; sends nothing.</summary>
        public void SubmitFeatureUsage(string feature)
        {
        }
    }

    /// <summary>An event being built: its extra data, and its submission (which sends nothing).</summary>
    public class EventBuilder
    {
        internal EventBuilder(Exception exception)
        {
            Exception = exception;
        }

        internal Exception Exception { get; }

        internal Dictionary<string, object> Data { get; } = new Dictionary<string, object>();

        public EventBuilder AddObject(object data, string name)
        {
            if (data != null)
            {
                Data[name] = data;
            }

            return this;
        }

        public EventBuilder SetProperty(string name, object value)
        {
            Data[name] = value;
            return this;
        }

        public void Submit()
        {
        }
    }

    public static class ExceptionlessExtensions
    {
        public static EventBuilder ToExceptionless(this Exception exception) => new EventBuilder(exception);
    }
}
