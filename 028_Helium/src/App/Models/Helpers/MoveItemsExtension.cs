/*
 * Reorders selected positions in lists and observable collections: up one step, down one step, to
 * the front or to the back. The step moves change and return the same object. MoveFirst and
 * MoveLast instead build new sequences. The observable versions return the source when any
 * exception is raised. The step moves rely on indexes sorted ascending, so a block of selected
 * items moves together and items already at an edge stay put.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Helium.App.Models.Helpers
{
    public static class MoveItemsExtension
    {
        /// <summary>
        /// Walks backwards so that each removal does not shift positions still to be visited.
        /// </summary>
        public static void RemoveAll<T>(
        this ObservableCollection<T> collection,
        Func<T, bool> condition)
        {
            for (int i = collection.Count - 1; i >= 0; i--)
            {
                if (condition(collection[i]))
                {
                    collection.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// limit is the first slot an item may still move into. An index at or below limit is
        /// blocked and pushes limit one past itself, so the next item of a block is blocked too.
        /// Example: indexes [0,1,3] on five items leave 0 and 1 in place, set limit to 2, and move
        /// item 3 to 2.
        /// </summary>
        public static List<T> MoveUp<T>(this List<T> source, List<int> indexes)
        {
            int limit = 0;
            foreach (var ix in indexes)
            {
                if (ix > limit)
                {
                    var newIx = ix - 1;
                    var item = source[ix];
                    source.RemoveAt(ix);
                    source.Insert(newIx, item);
                }
                else
                {
                    limit = ix + 1;
                }
            }

            return source;
        }

        /// <summary>
        /// Mirrors MoveUp from the end, with limit as the last free slot. Example: indexes [1,4] on
        /// five items: 4 is already last, so limit becomes 3, and then item 1 moves to 2.
        /// </summary>
        public static List<T> MoveDown<T>(this List<T> source, List<int> indexes)
        {
            int limit = source.Count - 1;
            for (int i = indexes.Count - 1; i >= 0; i--)
            {
                var ix = indexes[i];
                if (ix < limit)
                {
                    var newIx = ix + 1;
                    var item = source[ix];
                    source.RemoveAt(ix);
                    source.Insert(newIx, item);
                }
                else
                {
                    limit = ix - 1;
                }
            }

            return source;
        }
        
        /// <summary>
        /// Same steps as the List version, but each RemoveAt and Insert raises its own change
        /// notification. A bad index stops the loop midway and keeps the moves already made.
        /// </summary>
        public static ObservableCollection<T> MoveUp<T>(this ObservableCollection<T> source, List<int> indexes)
        {
            try
            {
                int limit = 0;
                foreach (var ix in indexes)
                {
                    if (ix > limit)
                    {
                        var newIx = ix - 1;
                        var item = source[ix];
                        source.RemoveAt(ix);
                        source.Insert(newIx, item);
                    }
                    else
                    {
                        limit = ix + 1;
                    }
                }

                return source;
            }
            catch
            {
                return source;
            }
        }

        /// <summary>
        /// Selected items come first in the order given by indexes, then the rest in their original
        /// order. Example: [2,0] on A,B,C,D gives C,A,B,D. A repeated index repeats its item. The
        /// caller must use the returned collection.
        /// </summary>
        public static ObservableCollection<T> MoveFirst<T>(this ObservableCollection<T> source, List<int> indexes)
        {
            try
            {
                List<T> newItems = [];

                foreach (var item in indexes)
                {
                    newItems.Add(source[item]);
                }

                for (int i = 0; i < source.Count; i++)
                {
                    if (indexes.IndexOf(i) == -1)
                        newItems.Add(source[i]);
                }

                return new ObservableCollection<T>(newItems);
            }
            catch
            {
                return source;
            }
        }

        /// <summary>
        /// Unselected items come first in their original order, then the selected ones in
        /// index-list order. An out-of-range index returns the original collection.
        /// </summary>
        public static ObservableCollection<T> MoveLast<T>(this ObservableCollection<T> source, List<int> indexes)
        {
            try
            {
                List<T> newItems = [];
                
                for (int i = 0; i < source.Count; i++)
                {
                    if (indexes.IndexOf(i) == -1)
                        newItems.Add(source[i]);
                }

                foreach (var item in indexes)
                {
                    newItems.Add(source[item]);
                }

                return new ObservableCollection<T>(newItems);
            }
            catch
            {
                return source;
            }
        }

        public static ObservableCollection<T> MoveDown<T>(this ObservableCollection<T> source, List<int> indexes)
        {
            try
            {
                int limit = source.Count - 1;
                for (int j = indexes.Count - 1; j >= 0; j--)
                {
                    var ix = indexes[j];
                    if (ix < limit)
                    {
                        var newIx = ix + 1;
                        var item = source[ix];
                        source.RemoveAt(ix);
                        source.Insert(newIx, item);
                    }
                    else
                    {
                        limit = ix - 1;
                    }
                }

                return source;
            }
            catch
            {
                return source;
            }
        }

        /// <summary>
        /// Same ordering as the observable MoveFirst, but with no catch, so a bad index throws.
        /// </summary>
        public static List<T> MoveFirst<T>(this List<T> source, List<int> indexes)
        {
            List<T> newItems = [];

            foreach (var item in indexes)
            {
                newItems.Add(source[item]);
            }

            for (int i = 0; i < source.Count; i++)
            {
                if (indexes.IndexOf(i) == -1)
                    newItems.Add(source[i]);
            }

            return newItems;
        }

        /// <summary>
        /// Finds the first equal item and moves it one step toward the end, raising a single move
        /// notification. The last item, or an item not present, is left alone.
        /// </summary>
        public static void MoveDownEx<T>(this ObservableCollection<T> collection, T item)
        {
            int index = collection.IndexOf(item);
            if (index >= 0 && index < collection.Count - 1)
            {
                collection.Move(index, index + 1);
            }
        }

        /// <summary>
        /// Moves the first equal item one step toward the start. The first item, or an item not
        /// present, is left unchanged.
        /// </summary>
        public static void MoveUpEx<T>(this ObservableCollection<T> collection, T item)
        {
            int index = collection.IndexOf(item);
            if (index > 0)
            {
                collection.Move(index, index - 1);
            }
        }
    }
}
