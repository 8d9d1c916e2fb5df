using BassVis_Api;

namespace Helium.App.Classes
{
    public class PluginContainer
    {
        public string Filename { get; set; }

        /// <summary>
        /// Must not be null when FullPath is read, since Path.Combine throws on null.
        /// </summary>
        public string Path { get; set; }

        public BASSVISKind PluginType { get; set; }
        public string PluginName { get; set; }
        public string ModuleName { get; set; }
        public int ModuleNumber { get; set; }
        /// <summary>
        /// When false, DisplayName uses PluginName even if ModuleName is set; a null name shows as
        /// an empty string.
        /// </summary>
        public bool IsModule { get; set; }

        // If IsModule == true then it should show the ModuleName instead
        public string DisplayName => IsModule ? (ModuleName ?? "") : !string.IsNullOrEmpty(ModuleName) ? (PluginName ?? "") : (PluginName ?? "");

        /// <summary>
        /// Combination of the Path and Filename for actual use
        /// </summary>
        public string FullPath => System.IO.Path.Combine(Path, Filename);


        public int Index { get; set; }

        public int UniqueIndex { get; set; }
    }
}
