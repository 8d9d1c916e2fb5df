/*
 * Adds a string Replace overload that matches the old value under a chosen StringComparison, such
 * as case-insensitive matching.
 */
namespace Helium.App.Dal.Helpers
{
    using System;
    using Helium.Dal;

    /// <summary>
    /// The extensions.
    /// </summary>
    public static class Extensions
    {
        #region Public Methods and Operators

        public static string Replace(this string s, string oldValue, string newValue, StringComparison comparisonType)
        {
            if (s == null)
            {
                return null;
            }

            // An empty search value would match at every position without moving start forward, so
            // the input is returned unchanged instead.
            if (string.IsNullOrEmpty(oldValue))
            {
                return s;
            }

            var sb = new System.Text.StringBuilder(Math.Min(4096, s.Length));
            var start = 0;
            while (true)
            {
                // Matches are replaced left to right without overlap. With OrdinalIgnoreCase,
                // replacing x by - in aXbx gives a-b-.
                var i = s.IndexOf(oldValue, start, comparisonType);
                if (i < 0)
                {
                    break;
                }

                sb.Append(s, start, i - start);
                sb.Append(newValue);

                start = i + oldValue.Length;
            }

            sb.Append(s, start, s.Length - start);
            return sb.ToString();
        }


        #endregion
    }
}
