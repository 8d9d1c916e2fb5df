/*
 * A single shared browser-style navigation history: a list of pages plus a cursor, _iterator, that
 * marks the current page. Adding a page while the cursor is not at the end discards every forward
 * entry, as in a web browser. Starting at -1, the cursor reaches 0 with the first Add.
 */
using System.Collections.Generic;
using Helium.Abstractions.Types;

namespace Helium.App.Classes
{
    public class NavigationHistoryStackOld
    {
        private int _iterator;
        /// <summary>
        /// Created lazily by Instance. No locking is used, so first access is expected from one
        /// thread.
        /// </summary>
        private static NavigationHistoryStackOld instance;
        private readonly List<NavPageArgs> _history = new List<NavPageArgs>();

        /// <summary>
        /// Scans from the end, removes every PlayQueue page, and restarts from the end after each
        /// removal. The cursor is then moved to the last remaining entry, or -1 if none remain.
        /// </summary>
        public void ClearPlayQueueEntries()
        {
            //all play queue pages get removed from history.
            int i = _history.Count - 1;
            while (i >= 0)
            {
                if (_history[i].PageType == NavPageType.PlayQueue)
                {
                    _history.RemoveAt(i);
                    i = _history.Count - 1; //restart it.
                }
                else
                {
                    i--;
                }
            }

            _iterator = _history.Count - 1; //come to the end
        }


        /// <summary>
        /// Ignores a page that IsSame matches with the current one. Otherwise it drops all forward
        /// entries and inserts the page right after the cursor. Example: with [A,B,C] and the
        /// cursor at A, Add(D) leaves [A,D] with the cursor on D.
        /// </summary>
        public void Add(NavPageArgs item)
        {
            if (_history.Count > 0)
            {
                int actualIndex = _iterator;

                if (actualIndex >= 0 && actualIndex < _history.Count)
                {
                    NavPageArgs iteratored = _history[actualIndex];
                    if (item.IsSame(iteratored))
                    {
                        return;
                    }
                }
            }

            if (CanGoForward)
            {
                int remark = _history.Count - (_iterator + 1);
                _history.RemoveRange(_iterator + 1, remark);
            }

            if (_history.Count == 0)
            {
                _history.Add(item);
            }
            else if (_history.Count == 1 && _iterator == 0)
            {
                _history.Add(item);
            }
            else
            {
                _history.Insert(_iterator + 1, item);
            }

            _iterator++;
        }

        /// <summary>
        /// Removes the entry just behind the current one, so the cursor still points at the same
        /// page afterwards. It needs the cursor to be at 1 or more.
        /// </summary>
        public NavPageArgs Remove()
        {
            NavPageArgs removed = _history[_iterator - 1];
            _history.RemoveAt(_iterator - 1);
            _iterator--;
            return removed;
        }

        /// <summary>
        /// Moves the cursor back and returns that page; there is no bounds check here, and
        /// CanGoBack reports whether the move is valid.
        /// </summary>
        public NavPageArgs GoBack
        {
            get
            {
                _iterator--;
                return _history[_iterator];
            }
        }

        public NavPageArgs GoForward
        {
            get
            {
                // The cursor is incremented even when the index turns out to be out of range, in
                // which case an empty NavPageArgs is returned.
                _iterator++;
                try
                {
                    return _history[_iterator];
                }
                catch
                {
                    return new NavPageArgs();
                }
            }
        }

        public NavPageArgs Peek
        {
            get
            {
                int actualIndex = _iterator;
                if (actualIndex < _history.Count && actualIndex >= 0)
                {
                    return _history[actualIndex];
                }

                return null;
            }
        }

        /// <summary>
        /// Overwrites four fields of the current entry in place, so the history keeps its length
        /// and order.
        /// </summary>
        public void Poke(NavPageArgs args)
        {
            _history[_iterator].Data = args.Data;
            _history[_iterator].StringData = args.StringData;
            _history[_iterator].SubPage = args.SubPage;
            _history[_iterator].Artist = args.Artist;
        }

        public bool CanGoBack
        {
            get
            {
                if (_history.Count <= 1)
                {
                    return false;
                }

                return _iterator > 0;
            }
        }

        public bool CanGoForward
        {
            get
            {
                if (_history.Count <= 1)
                {
                    return false;
                }
                return _iterator < _history.Count - 1;
            }
        }

        public int Count
        {
            get { return _history.Count; }
        }

        public static NavigationHistoryStackOld Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NavigationHistoryStackOld();
                    instance._iterator = -1; //one behind the current index.
                }

                return instance;
            }
        }
    }
}
