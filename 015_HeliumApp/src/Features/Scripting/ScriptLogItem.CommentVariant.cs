/*
 * One script log entry: its message text and whether it is an error.
 */
namespace Helium.App.Features.Scripting;

public record ScriptLogItem(string Message, bool Error);
