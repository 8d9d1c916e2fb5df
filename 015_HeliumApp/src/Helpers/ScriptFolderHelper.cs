/*
 * Holds a full path and a display name as a plain settable pair.
 */
namespace Helium.App.Helpers
{
    public class ScriptFolderHelper
    {
        public string FullPath { get; set; }
        public string DisplayName { get; set; }
    }
}
