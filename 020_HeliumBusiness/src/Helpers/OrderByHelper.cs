using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces;

namespace Helium.Business.Helpers
{
    /// <summary>
    /// Sorting of track and node lists: by a sort text such as "Artist ASC,Title DESC"
    /// (TrackViewBusiness.GetSortingLinq) and by name in natural order ("Track 2" before "Track 10").
    /// </summary>
    public static class OrderByHelper
    {
        private static IImLog _log;

        public static void SetLogger(IImLog log)
        {
            _log = log;
        }

        /// <summary>
        /// Orders by the members the sort text names; a text that names no member of T is logged and
        /// the list keeps its order.
        /// </summary>
        public static IEnumerable<T> OrderBy<T>(this IEnumerable<T> source, string ordering)
        {
            try
            {
                return DynamicQueryableExtensions.OrderBy(source.AsQueryable(), ordering).ToList();
            }
            catch (Exception ex)
            {
                _log?.Error($"OrderBy: {ordering}", ex);
                return source;
            }
        }

        public static IEnumerable<T> OrderByNatural<T>(IEnumerable<T> source, Func<T, string> selector, StringComparer stringComparer)
        {
            StringComparer comparer = stringComparer ?? StringComparer.CurrentCultureIgnoreCase;
            return source.OrderBy(x => selector(x) ?? string.Empty, Comparer<string>.Create((a, b) => CompareNatural(a, b, comparer)));
        }

        // Digit runs compare by value, the text between them with the given comparer.
        private static int CompareNatural(string a, string b, StringComparer comparer)
        {
            string[] partsA = Regex.Split(a, "([0-9]+)");
            string[] partsB = Regex.Split(b, "([0-9]+)");
            for (int i = 0; i < Math.Min(partsA.Length, partsB.Length); i++)
            {
                int result = decimal.TryParse(partsA[i], out decimal numberA) && decimal.TryParse(partsB[i], out decimal numberB)
                    ? numberA.CompareTo(numberB)
                    : comparer.Compare(partsA[i], partsB[i]);
                if (result != 0) return result;
            }
            return partsA.Length.CompareTo(partsB.Length);
        }
    }
}
