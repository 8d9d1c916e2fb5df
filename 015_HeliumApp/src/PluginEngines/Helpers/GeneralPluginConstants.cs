/*
 * Holds the IImGeneralPlugin interface name as a compile-time constant string, taken through
 * nameof.
 */
namespace Helium.App.PluginEngines.Helpers;

public static class GeneralPluginConstants
{
    public const string GENERAL_PLUGIN_BASE_NAME = nameof(ImGeneralPluginEngine.Abstractions.IImGeneralPlugin);
}
