/*
 * Adds log messages, with error false by default, and clears the log.
 */
namespace Helium.App.Features.Scripting;

public interface IScriptLogViewModel
{
    void AddToLog(string message, bool error = false);

    void ClearLog();
}
