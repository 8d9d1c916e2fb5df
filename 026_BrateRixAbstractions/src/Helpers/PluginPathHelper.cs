/*
 * Holds two process-wide folder paths, one for temporary files and one for settings, in static
 * fields that must be assigned before either is read. Each getter throws if its field is null or
 * empty.
 */
using System;

namespace BrateRix.Abstractions.Helpers
{
    public static class PluginPathHelper
    {
        private static string _tempPath;
        private static string _settingsPath;

        public static string TempPath
        {
            get
            {
                // An empty string counts as unset, the same as null.
                if (string.IsNullOrEmpty(_tempPath))
                {
                    throw new Exception("TempPath has not been set. Make sure to set the status PluginPathHelper.TempPath property before executing plugins.");
                }

                return _tempPath;
            }
            set
            {
                // No check here, so assigning null or empty makes the next get throw again.
                _tempPath = value;
            }
        }

        public static string SettingsPath
        {
            get
            {
                if (string.IsNullOrEmpty(_settingsPath))
                {
                    throw new Exception("SettingsPath has not been set. Make sure to set the status PluginPathHelper.SettingsPath property before executing plugins.");
                }

                return _settingsPath;
            }
            set
            {
                _settingsPath = value;
            }
        }
    }
}
