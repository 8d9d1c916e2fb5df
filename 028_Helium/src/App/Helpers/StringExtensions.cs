/*
 * Replaces only the first match of oldString under the given comparison, by removing that span and
 * inserting newString at the same position; with no match the source comes back unchanged.
 */
using System;
using System.Collections.Generic;

namespace Helium.App.Helpers
{
    public static class StringExtensions
    {
        public static string ReplaceInsensitive(this string source, string oldString, string newString, StringComparison comp)
        {
            var pos = source.IndexOf(oldString, comp);
            var found = pos >= 0;
            if (found)
            {
                source = source.Remove(pos, oldString.Length);
                source = source.Insert(pos, newString);
            }
            return source;
        }
    }
}
