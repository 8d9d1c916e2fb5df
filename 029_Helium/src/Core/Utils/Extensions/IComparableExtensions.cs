/*
 * Adds an inclusive range check to any type comparable with itself.
 */
using System;

namespace Helium.Core.Utils.Extensions
{
    public static class IComparableExtensions
    {
        public static bool InRange<T>(this T value, T from, T to) where T : IComparable<T>
        {
            if (value.Equals(from)) return true;
            if (value.Equals(to)) return true;
            // Strictly between the bounds: for 5 in 1 to 10 both comparisons hold, so true.
            return value.CompareTo(from) >= 1 && value.CompareTo(to) <= -1;
        }
    }
}
