/*
 * Feature switches read as static properties; the re-ripper switch is a public static field that
 * can be changed at runtime, while new-dialog use follows the global old-dialog setting.
 */
using Helium.App.Models;

namespace Helium.App.Helpers
{
    public static class FeatureToggler
    {
        public static bool IsTrackFiltersEnabled => true;

        /// <summary>
        /// Reripper Dialog is enabled or not
        /// </summary>
        public static bool _reRipperEnabled = true;

        public static bool UseNewDialogs => !HeliumGlobal.UseOldDialogs;

        public static bool ReRipperEnabled => _reRipperEnabled;
    }
}
