/*
 * Holds the auto-enqueue configuration: an on switch, the selected mode, and queue size limits. It
 * also keeps one search filter for each random mode and a chosen smart playlist, and SaveSettings
 * stores the current values.
 */
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces
{
    public interface IAutoEnqueueSettings
    {
        bool IsEnabled { get; set; }
        void SaveSettings();

        AutoEnqueueModes AutoEnqueueMode { get; set; }

        int MaintainAtLeastTracks { get; set; }
        int RetainAtMostPreviousTracks { get; set; }
        
        AdvancedSearchFieldHolder RandomAlbumsFilter { get; set; }
        AdvancedSearchFieldHolder RandomTracksSameArtistFilter { get; set; }
        AdvancedSearchFieldHolder RandomTracksSameGenreFilter { get; set; }
        AdvancedSearchFieldHolder RandomTracksSameYearFilter { get; set; }
        AdvancedSearchFieldHolder RandomTracksFilter { get; set; }

        int SelectedSmartPlaylist { get; set; }
    }
}
