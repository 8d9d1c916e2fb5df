/*
 * Turns a float temperature into a localized label by rounding it to a whole step from 1 to 10 and
 * looking up that step's translation key; anything outside gives an empty string.
 */
using System;

namespace Helium.App.Helpers
{
    /// <summary>
    /// Localized display labels for the discrete temperature scale.
    /// </summary>
    public static class TemperatureLabels
    {
        public static string ForValue(float temp)
        {
            // Zero and negative values return empty without calling the translation lookup.
            if (temp <= 0) return string.Empty;
            // Math.Round rounds midpoints to even, so 2.5 gives 2 and 3.5 gives 4. Inputs like 0.4
            // (rounds to 0) or above 10.5 fall to the default arm.
            return (int)Math.Round(temp) switch
            {
                1  => TranslationHelper.GetString("TL_Ambient", StringCasing.Normal),
                2  => TranslationHelper.GetString("TL_Chillout", StringCasing.Normal),
                3  => TranslationHelper.GetString("TL_Downtempo", StringCasing.Normal),
                4  => TranslationHelper.GetString("TL_LaidBack", StringCasing.Normal),
                5  => TranslationHelper.GetString("TL_Groovy", StringCasing.Normal),
                6  => TranslationHelper.GetString("TL_Uptempo", StringCasing.Normal),
                7  => TranslationHelper.GetString("TL_Energetic", StringCasing.Normal),
                8  => TranslationHelper.GetString("TL_PeakTime", StringCasing.Normal),
                9  => TranslationHelper.GetString("TL_Intense", StringCasing.Normal),
                10 => TranslationHelper.GetString("TL_FullParty", StringCasing.Normal),
                _  => string.Empty,
            };
        }
    }
}
