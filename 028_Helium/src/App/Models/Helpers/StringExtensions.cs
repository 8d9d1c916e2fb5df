/*
 * Replaces only the first match of oldString, found with the given comparison, and returns the
 * input unchanged when there is no match.
 */
using System;

namespace Helium.App.Models.Helpers
{
    public static class StringExtensions
    {
        public static string ReplaceInsensitive(this string source, string oldString, string newString, StringComparison comp)
        {
            var pos = source.IndexOf(oldString, comp);

            if (pos >= 0)
            {
                source = source.Remove(pos, oldString.Length);
                source = source.Insert(pos, newString);
            }

            return source;
        }
    }
}
