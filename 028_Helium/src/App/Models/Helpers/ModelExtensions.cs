/*
 * Copies a list or any sequence into a new ObservableCollection, keeping enumeration order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Helium.App.Models.Helpers
{
    public static class ModelExtensions
    {
        /// <summary>
        /// A null list yields an empty collection.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this List<T> list)
        {
            var col = new ObservableCollection<T>();

            if (list != null)
            {
                foreach (var item in list)
                {
                    col.Add(item);
                }
            }

            return col;
        }

        /// <summary>
        /// Enumerates the sequence once. Unlike the List overload, it does not check for null.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> list)
        {
            var col = new ObservableCollection<T>();

            foreach (var item in list)
            {
                col.Add(item);
            }

            return col;
        }
    }
}
