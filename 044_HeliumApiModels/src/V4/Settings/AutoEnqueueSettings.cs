using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.Api.Models.V4.Settings
{
    /// <summary>
    /// Auto-enqueue settings as the API receives them with each top-up request (the desktop program
    /// keeps its own in a settings file). Nothing is stored, so saving has nothing to do.
    /// </summary>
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

        public void SaveSettings()
        {
        }
    }
}
