/*
 * Turns one char into a one-character string, upper- or lower-cased by invariant-culture rules.
 */
using System;

namespace WordReplacerCapitalizer.Helpers
{
    public class StringHelpers
    {
        public static string ToUpper(char input)
        {
            return Convert.ToString(input).ToUpperInvariant();
        }

        public static string ToLower(char input)
        {
            return Convert.ToString(input).ToLowerInvariant();
        }
    }
}
