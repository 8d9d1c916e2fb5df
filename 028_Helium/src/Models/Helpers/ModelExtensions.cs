/*
 * Converts lists and sequences into ObservableCollection instances and back into List copies, with
 * different handling of null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Helium.Models.Helpers
{
    public static class ModelExtensions
    {
        /// <summary>
        /// A null list gives an empty collection; for List arguments this overload is chosen over
        /// the IEnumerable one.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this List<T> list)
        {
            var observableList = new ObservableCollection<T>();
            if (list != null)
            {
                foreach (var item in list)
                {
                    observableList.Add(item);
                }
            }

            return observableList;
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> list)
        {
            var observableList = new ObservableCollection<T>();
            // There is no null check here, so a null sequence throws NullReferenceException.
            foreach (var item in list)
            {
                observableList.Add(item);
            }

            return observableList;
        }

        public static List<T> ToSafeList<T>(this ObservableCollection<T> list)
        {
            var safeList = new List<T>();
            if (list != null)
            {
                // Returns a new List copy, or null when the collection is null.
                return list.ToList();
            }
            return null;
        }
    }
}
