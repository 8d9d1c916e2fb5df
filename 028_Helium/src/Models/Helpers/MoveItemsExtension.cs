/*
 * Reorders items in List and ObservableCollection instances by a list of selected indexes, and
 * removes items that match a condition. MoveUp and MoveDown shift each selected item one step in
 * place and return the same instance. A selected block already at the edge stays where it is.
 * MoveFirst and MoveLast return a new collection and leave the source unchanged. In it the
 * selected items, in index-list order, come before or after the rest. The index lists are expected
 * in ascending order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Helium.Models.Helpers
{
    public static class MoveItemsExtension
    {
        public static void RemoveAll<T>(this ObservableCollection<T> collection, System.Func<T, bool> condition)
        {
            // Walking backwards means that removing an item never shifts the items still to be
            // checked.
            for (var i = collection.Count - 1; i >= 0; --i)
                if (condition(collection[i]))
                    collection.RemoveAt(i);
        }

        public static List<T> MoveUp<T>(this List<T> source, List<int> indexes)
        {
            // limit is the lowest position from which a selected item may still move up. A
            // selected item at or above it is blocked and moves limit one past itself, so a
            // selected run starting at the top stays together. For example, [a,b,c,d] with indexes
            // 0,1,3 keeps a and b in place and gives [a,b,d,c].
            var limit = 0;
            foreach (var idx in indexes)
            {
                if (idx > limit)
                {
                    var toIdx = idx - 1;
                    var item = source[idx];

                    source.RemoveAt(idx);
                    source.Insert(toIdx, item);
                }
                else
                {
                    limit = idx + 1;
                }
            }

            return source;
        }

        public static List<T> MoveDown<T>(this List<T> source, List<int> indexes)
        {
            // Mirror of MoveUp: indexes are walked from last to first and limit blocks a run at
            // the bottom. For example, [a,b,c,d] with indexes 0,3 leaves d in place and gives
            // [b,a,c,d].
            var limit = source.Count - 1;
            for (var i = indexes.Count - 1; i >= 0; i--)
            {
                var idx = indexes[i];
                if (idx < limit)
                {
                    var toIdx = idx + 1;
                    var item = source[idx];

                    source.RemoveAt(idx);
                    source.Insert(toIdx, item);
                }
                else
                {
                    limit = idx - 1;
                }
            }

            return source;
        }

        public static ObservableCollection<T> MoveUp<T>(this ObservableCollection<T> source, List<int> indexes)
        {
            // Same algorithm as the List overload; each RemoveAt and Insert raises its own
            // collection-changed notification.
            var limit = 0;
            foreach (var idx in indexes)
            {
                if (idx > limit)
                {
                    var toIdx = idx - 1;
                    var item = source[idx];

                    source.RemoveAt(idx);
                    source.Insert(toIdx, item);
                }
                else
                {
                    limit = idx + 1;
                }
            }

            return source;
        }

        public static ObservableCollection<T> MoveFirst<T>(this ObservableCollection<T> source, List<int> indexes)
        {
            var itemsToMove = new List<T>();
            // Selected items come first in index-list order, then the rest in source order; a
            // repeated index adds its item twice.
            foreach (var idx in indexes)
            {
                itemsToMove.Add(source[idx]);
            }

            for (var i = 0; i < source.Count; i++)
            {
                if (indexes.IndexOf(i) == -1)
                {
                    itemsToMove.Add(source[i]);
                }
            }

            return new ObservableCollection<T>(itemsToMove);
        }

        public static ObservableCollection<T> MoveLast<T>(this ObservableCollection<T> source, List<int> indexes)
        {
            var itemsToMove = new List<T>();
            // Unselected items come first in source order, then the selected ones in index-list
            // order.
            for (var i = 0; i < source.Count; i++)
            {
                if (indexes.IndexOf(i) == -1)
                {
                    itemsToMove.Add(source[i]);
                }
            }

            foreach (var idx in indexes)
            {
                itemsToMove.Add(source[idx]);
            }

            return new ObservableCollection<T>(itemsToMove);
        }

        public static ObservableCollection<T> MoveDown<T>(this ObservableCollection<T> source, List<int> indexes)
        {
            var limit = source.Count - 1;
            for (var i = indexes.Count - 1; i >= 0; i--)
            {
                var idx = indexes[i];
                if (idx < limit)
                {
                    var toIdx = idx + 1;
                    var item = source[idx];

                    source.RemoveAt(idx);
                    source.Insert(toIdx, item);
                }
                else
                {
                    limit = idx - 1;
                }
            }

            return source;
        }

        /// <summary>
        /// Returns a new List; the source list is not modified.
        /// </summary>
        public static List<T> MoveFirst<T>(this List<T> source, List<int> indexes)
        {
            var itemsToMove = new List<T>();
            foreach (var idx in indexes)
            {
                itemsToMove.Add(source[idx]);
            }

            for (var i = 0; i < source.Count; i++)
            {
                if (indexes.IndexOf(i) == -1)
                {
                    itemsToMove.Add(source[i]);
                }
            }

            return itemsToMove;
        }
    }
}
