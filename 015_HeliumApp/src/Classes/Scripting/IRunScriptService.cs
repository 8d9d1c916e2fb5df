using NeonScripting;

namespace Helium.App.Classes.Scripting;

/// <summary>
/// Both methods return a bool task. A false result is the only failure signal in this contract.
/// </summary>
public interface IRunScriptService
{
    /// <summary>
    /// Loads and runs a script file with the given host.
    /// </summary>
    Task<bool> ExecuteScriptFile(string filename, INeonScriptHost scriptHost);

    /// <summary>
    /// Runs a script code string with the given host.
    /// </summary>
    Task<bool> ExecuteScript(string code, INeonScriptHost scriptHost);
}
