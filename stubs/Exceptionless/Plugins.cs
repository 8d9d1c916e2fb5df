// Stand-in for the Exceptionless client's plug-in contract (Exceptionless.Plugins): a plug-in sees
// each event before it would be sent and may cancel it. Plain: nothing runs the plug-ins, as
// nothing is sent.
using System;
using System.Collections.Generic;

namespace Exceptionless.Plugins
{
    public interface IEventPlugin
    {
        void Run(EventPluginContext context);
    }

    /// <summary>The order in which plug-ins run.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PriorityAttribute : Attribute
    {
        public PriorityAttribute(int priority)
        {
            Priority = priority;
        }

        public int Priority { get; }
    }

    public class EventPluginContext
    {
        public EventPluginContext(ContextData contextData)
        {
            ContextData = contextData;
        }

        public ContextData ContextData { get; }

        public bool Cancel { get; set; }
    }

    /// <summary>What the event was made from; the exception, if any, under "@@_Exception".</summary>
    public class ContextData : Dictionary<string, object>
    {
        private const string ExceptionKey = "@@_Exception";

        internal void SetException(Exception exception) => this[ExceptionKey] = exception;

        public Exception GetException() => TryGetValue(ExceptionKey, out object value) ? value as Exception : null;
    }
}
