/*
 * Returns the script containers found in a given folder.
 */
using Helium.App.Types;

namespace Helium.App.Features.Scripting;

public interface IScriptLoadingHelper
{
    IEnumerable<ScriptContainer> GetScriptsInFolder(string folder);
}
