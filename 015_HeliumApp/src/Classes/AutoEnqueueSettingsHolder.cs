/*
 * Plain data shape of the auto-enqueue settings that System.Text.Json reads and writes, matching
 * AutoEnqueueSettings property for property. Deserializing into this type instead of
 * AutoEnqueueSettings avoids running that class's file-reading constructor.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.App.Classes
{
    public class AutoEnqueueSettingsHolder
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
    }
}
