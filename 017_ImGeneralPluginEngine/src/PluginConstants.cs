/*
 * Exposes the plugin interface's name as a compile-time string constant.
 */
using ImGeneralPluginEngine.Abstractions;

namespace ImGeneralPluginEngine
{
    public static class PluginConstants
    {
        public const string PLUGIN_BASE_NAME = nameof(IImGeneralPlugin);
    }
}
