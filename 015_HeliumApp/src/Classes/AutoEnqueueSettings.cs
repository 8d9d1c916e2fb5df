/*
 * Holds the auto-enqueue options and persists them as JSON in the file named by
 * TalrofenHelpers.AutoEnqueueSettings. The constructor loads the file by deserializing an
 * AutoEnqueueSettingsHolder and copying each field across. SaveSettings does the reverse, copying
 * every property into a new holder and writing it out. A missing or unreadable file gives defaults
 * that are written back at once, so the next start finds a valid file.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Models.Helpers;
using System.IO;
using System.Text.Json;

namespace Helium.App.Classes
{
    public class AutoEnqueueSettings : IAutoEnqueueSettings
    {
        public bool IsEnabled { get; set; }
        public AutoEnqueueModes AutoEnqueueMode { get; set; }
        public int MaintainAtLeastTracks { get; set; }
        public int RetainAtMostPreviousTracks { get; set; }
        public AdvancedSearchFieldHolder RandomAlbumsFilter { get; set; }
        public AdvancedSearchFieldHolder RandomTracksSameArtistFilter { get; set; }
        public AdvancedSearchFieldHolder RandomTracksSameGenreFilter { get; set; }
        public AdvancedSearchFieldHolder RandomTracksSameYearFilter { get; set; }
        public AdvancedSearchFieldHolder RandomTracksFilter { get; set; }

        public int SelectedSmartPlaylist { get; set; }

        public AutoEnqueueSettings()
        {
            // Read settings from JSON
            string settingsFile = TalrofenHelpers.AutoEnqueueSettings;
            // Reading and parsing both sit inside the try. An I/O error, malformed JSON, or a file
            // holding only null (which makes settings null) all fall to the defaults.
            if (File.Exists(settingsFile))
            {
                try
                {
                    AutoEnqueueSettingsHolder settings = JsonSerializer.Deserialize<AutoEnqueueSettingsHolder>(File.ReadAllText(settingsFile));
                    IsEnabled = settings.IsEnabled;
                    AutoEnqueueMode = settings.AutoEnqueueMode;
                    MaintainAtLeastTracks = settings.MaintainAtLeastTracks;
                    RetainAtMostPreviousTracks = settings.RetainAtMostPreviousTracks;
                    RandomAlbumsFilter = settings.RandomAlbumsFilter;
                    RandomTracksSameArtistFilter = settings.RandomTracksSameArtistFilter;
                    RandomTracksSameGenreFilter = settings.RandomTracksSameGenreFilter;
                    RandomTracksSameYearFilter = settings.RandomTracksSameYearFilter;
                    RandomTracksFilter = settings.RandomTracksFilter;
                    SelectedSmartPlaylist = settings.SelectedSmartPlaylist;
                }
                catch
                {
                    // Defaults are disabled, random tracks, at least 15 queued and 0 played tracks
                    // retained. The filters and SelectedSmartPlaylist are left unset, and saving
                    // overwrites the unreadable file.
                    IsEnabled = false;
                    AutoEnqueueMode = AutoEnqueueModes.AddRandomTracks;
                    MaintainAtLeastTracks = 15;
                    RetainAtMostPreviousTracks = 0;
                    this.SaveSettings();
                }
            }
            else
            {
                // Same defaults as above, which creates the file on first run.
                IsEnabled = false;
                AutoEnqueueMode = AutoEnqueueModes.AddRandomTracks;
                MaintainAtLeastTracks = 15;
                RetainAtMostPreviousTracks = 0;
                this.SaveSettings();
            }
        }

        public void SaveSettings()
        {
            var settings = new AutoEnqueueSettingsHolder()
            {
                AutoEnqueueMode = this.AutoEnqueueMode,
                IsEnabled = this.IsEnabled,
                MaintainAtLeastTracks = this.MaintainAtLeastTracks,
                RetainAtMostPreviousTracks = this.RetainAtMostPreviousTracks,
                RandomAlbumsFilter = this.RandomAlbumsFilter,
                RandomTracksSameArtistFilter = this.RandomTracksSameArtistFilter,
                RandomTracksSameGenreFilter = this.RandomTracksSameGenreFilter,
                RandomTracksSameYearFilter = this.RandomTracksSameYearFilter,
                RandomTracksFilter = this.RandomTracksFilter,
                SelectedSmartPlaylist = this.SelectedSmartPlaylist
            };
            string jsonString = JsonSerializer.Serialize(settings);
            try
            {
                // An IOException is ignored, so the in-memory values stay in use but may not
                // survive a restart; other exceptions propagate.
                File.WriteAllText(TalrofenHelpers.AutoEnqueueSettings, jsonString);
            }
            catch (IOException)
            {

            }
        }


    }
}
