/*
 * Supplies callers with this plugin's implementation of the plugin helper interface.
 */
using BrateRix.Abstractions.Interfaces;

namespace DiscogsPlugin
{
    public static class DiscogsPluginHelperFactory
    {
        public static IPluginHelpers GetPluginHelper()
        {
            return new DiscogsPluginHelpers();
        }
    }
}
