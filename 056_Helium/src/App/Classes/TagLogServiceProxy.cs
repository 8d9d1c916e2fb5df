/*
 * Adapts the application log to the tag library's logger interface. Each level is forwarded to
 * ServiceLocator's log, looked up per call, and messages are prefixed with a class name once
 * SetClassName has set one.
 */
using System;
using Helium.App.Infrastructure.Bootstrapper;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.App.Classes;

public class TagLogServiceProxy : IImTagLogger
{
    private static Helium.Abstractions.Interfaces.IImLog Logger => ServiceLocator.Instance.Log;
    private string _className;
    public void Debug(string message) => Logger.Debug(WithClassName(message));
    public void Info(string message) => Logger.Info(WithClassName(message));
    public void Trace(string message) => Logger.Trace(WithClassName(message));
    public void Warning(string message) => Logger.Warning(WithClassName(message));
    public void Error(string message) => Logger.Error(WithClassName(message));
    public void Error(string message, Exception exception) => Logger.Error(WithClassName(message), exception, false);

    /// <summary>
    /// Names the class the tag library logs for; later messages start with it.
    /// </summary>
    public void SetClassName(string className) => _className = className;

    /// <summary>
    /// A null or empty name leaves the message unchanged; otherwise it reads "Name: message".
    /// </summary>
    private string WithClassName(string message) => string.IsNullOrEmpty(_className) ? message : $"{_className}: {message}";
}
