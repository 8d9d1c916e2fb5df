namespace BrateRix.Abstractions.Interfaces
{
    /// <summary>
    /// Identity shown for a plugin.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// Gets the name of the plugin
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the version number of the plugin
        /// </summary>
        string Version { get; }
    }
}
