/*
 * A single parameterless void call for configuring a plug-in.
 */
namespace BrateRix.Abstractions.Interfaces
{
    public interface IPluginConfig
    {
        void ConfigurePlugin();
    }
}
