using System;
using Helium.App.Infrastructure.Bootstrapper;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.App.Classes;

public class TagLogServiceProxy : IImTagLogger
{
    /// <summary>
    /// The log is resolved on every call, so messages go to whatever log ServiceLocator holds at
    /// that moment.
    /// </summary>
    private static Helium.Abstractions.Interfaces.IImLog Logger => ServiceLocator.Instance.Log;
    public void Debug(string message) => Logger.Debug(message);
    public void Info(string message) => Logger.Info(message);
    public void Trace(string message) => Logger.Trace(message);
    public void Warning(string message) => Logger.Warning(message);
    public void Error(string message) => Logger.Error(message);
    /// <summary>
    /// The exception form passes false as a third argument to the application log's Error.
    /// </summary>
    public void Error(string message, Exception exception) => Logger.Error(message, exception, false);
}
