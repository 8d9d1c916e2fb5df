using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Helium.App.Models.Helpers;

namespace Helium.App.Models.Classes
{
    /// <summary>
    /// The music explorer's root nodes (which are shown and their child levels), kept in
    /// TalrofenHelpers.NewMusicExplorerSettingsFile.
    /// </summary>
    public class NewMusicExplorerSettings
    {
        private static NewMusicExplorerSettings _instance;

        public static NewMusicExplorerSettings Instance => _instance ??= Load();

        public List<MusicExplorerRootItem> RootNodes { get; set; } = new List<MusicExplorerRootItem>();

        /// <summary>
        /// Reads the saved nodes again; a missing or unreadable file leaves the nodes empty.
        /// </summary>
        public void Initialize()
        {
            RootNodes = Load().RootNodes;
        }

        public static void SaveSettings()
        {
            File.WriteAllText(TalrofenHelpers.NewMusicExplorerSettingsFile, JsonSerializer.Serialize(Instance, JsonHelpers.JsonOptions(true)));
        }

        /// <summary>
        /// Forgets the saved node layout (the file and the loaded nodes).
        /// </summary>
        public static void ClearMusicExplorerStateData()
        {
            if (File.Exists(TalrofenHelpers.NewMusicExplorerSettingsFile))
            {
                File.Delete(TalrofenHelpers.NewMusicExplorerSettingsFile);
            }

            Instance.RootNodes.Clear();
        }

        private static NewMusicExplorerSettings Load()
        {
            try
            {
                if (File.Exists(TalrofenHelpers.NewMusicExplorerSettingsFile))
                {
                    return JsonSerializer.Deserialize<NewMusicExplorerSettings>(File.ReadAllText(TalrofenHelpers.NewMusicExplorerSettingsFile), JsonHelpers.JsonOptions()) ?? new NewMusicExplorerSettings();
                }
            }
            catch (JsonException)
            {
            }

            return new NewMusicExplorerSettings();
        }
    }
}
