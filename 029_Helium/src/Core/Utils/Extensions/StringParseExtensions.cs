using System.Globalization;

namespace Helium.Core.Utils.Extensions
{
    public static class StringParseExtensions
    {
        /// <summary>
        /// Reads a number such as a BPM tag ("120", "120.5", "120,5"); empty or unreadable text
        /// gives 0.
        /// </summary>
        public static float ParseFloat(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return 0f;

            return float.TryParse(value.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : 0f;
        }
    }
}
