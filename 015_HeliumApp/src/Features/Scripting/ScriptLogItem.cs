/*
 * One script log entry: the message text and whether it reports an error.
 */
namespace Helium.App.Features.Scripting;

public record ScriptLogItem(string Message, bool Error);
