/*
 * Keeps a back/forward history of NavigationArguments in a list, with a cursor (_iterator) on the
 * current entry. Add appends after the cursor and first drops every entry ahead of it. GoBack and
 * GoForward move the cursor, but first ask INavigationHelper whether the album, artist, label or
 * track behind each entry still exists, and remove entries that fail that check. If going back
 * leaves no surviving entry, the history is reset to a single default Albums page. Peek reads the
 * current entry and Poke overwrites it in place. ClearPlayQueueEntries strips play-queue pages and
 * parks the cursor on the last entry.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using System.Collections.Generic;

namespace Helium.Abstractions.Classes
{
    public class NavigationStack : INavigationStack
    {
        private readonly INavigationHelper _navigationHelper;
        /// <summary>
        /// -1 means nothing has been added yet; otherwise this is the index in _stack of the
        /// current entry.
        /// </summary>
        private int _iterator = -1;
        private readonly List<NavigationArguments> _stack = new List<NavigationArguments>();

        public NavigationStack(INavigationHelper navigationHelper)
        {
            _navigationHelper = navigationHelper;
        }

        public NavigationArguments DefaultPage => new NavigationArguments { NavigationPageType = NavPageType.Albums };

        public bool CanGoBack
        {
            // Index 0 is the oldest entry, so back is possible only from index 1 upward.
            get { return _iterator > 0; }
        }

        public bool CanGoForward
        {
            // For an empty stack this is -1 < -1, which is false.
            get { return _iterator < _stack.Count - 1; }
        }

        public void Add(NavigationArguments arguments)
        {
            // Cleanup forward history if we were in mid-stack to avoid stack build-up
            if (_iterator < _stack.Count - 1)
            {
                // Example: Count 5 and _iterator 1 remove the 3 entries at indexes 2 to 4, so the
                // new entry lands at index 2 and becomes current.
                int itemsToRemove = _stack.Count - _iterator - 1;
                _stack.RemoveRange(_iterator + 1, itemsToRemove);
            }

            _stack.Add(arguments);
            _iterator++;
        }

        private void RevertToDefaultPage()
        {
            _stack.Clear();
            // Resetting to -1 before Add makes Add's cleanup check false (-1 < -1), so the default
            // page becomes entry 0 and the cursor 0.
            _iterator = -1;
            Add(DefaultPage);
        }

        /// <summary>
        /// Only the listed page types are checked against the helper; every other type counts as
        /// existing.
        /// </summary>
        private bool ItemExistsForType(NavPageType pageType, int id)
        {
            switch (pageType)
            {
                case NavPageType.AlbumDetails:
                case NavPageType.SimilarAlbums:
                    return _navigationHelper.AlbumExists(id);
                case NavPageType.ArtistDetails:
                case NavPageType.SimilarArtists:
                    return _navigationHelper.ArtistExists(id);
                case NavPageType.LabelDetails:
                    return _navigationHelper.LabelExists(id);
                case NavPageType.TrackDetails:
                    return _navigationHelper.TrackExists(id);
            }

            return true;
        }

        public NavigationArguments GoBack()
        {
            int newIterator = _iterator - 1;
            bool exists = true;
            while (newIterator >= 0)
            {
                NavigationArguments argument = _stack[newIterator];
                exists = ItemExistsForType(argument.NavigationPageType, argument.Data);
                if (exists)
                    break;

                // The stale entry sits below the cursor, so removing it and stepping down keeps
                // scanning the earlier entries in order.
                _stack.RemoveAt(newIterator);
                newIterator--;
            }
            if (exists)
            {
                _iterator = newIterator;
            }
            else
            {
                // Every earlier entry was stale and has been removed, so the history restarts with
                // the default page, and that page is returned.
                RevertToDefaultPage();
            }

            return _stack[_iterator];
        }

        public NavigationArguments GoForward()
        {
            int newIterator = _iterator + 1;
            bool exists = false;
            while (newIterator < _stack.Count)
            {
                NavigationArguments argument = _stack[newIterator];
                exists = ItemExistsForType(argument.NavigationPageType, argument.Data);
                if(exists)
                    break;

                // RemoveAt shifts the next entry into newIterator, so the index is not advanced
                // before the next check.
                _stack.RemoveAt(newIterator);
            }

            // If no later entry survives, the cursor stays where it was and the current entry is
            // returned. This also happens when the cursor is already at the end.
            if (exists)
            {
                _iterator = newIterator;
            }

            return _stack[_iterator];
        }

        public NavigationArguments GoToIndex(int index)
        {
            // The caller must pass an index from 0 to Count-1; the forward history is kept.
            _iterator = index;
            return _stack[_iterator];
        }

        public NavigationArguments Peek
        {
            get
            {
                if (_iterator >= 0)
                    return _stack[_iterator];
                // Null only while no entry has been added.
                return null;
            }
        }

        /// <summary>
        /// Updates the current entry's id, string data, sub page and artist. Its page type, date,
        /// filters and relation type stay as they were.
        /// </summary>
        public void Poke(NavigationArguments args)
        {
            _stack[_iterator].Data = args.Data;
            _stack[_iterator].StringData = args.StringData;
            _stack[_iterator].SubPage = args.SubPage;
            _stack[_iterator].Artist = args.Artist;
        }

        public int Count => _stack.Count;

        public void ClearPlayQueueEntries()
        {
            int i = _stack.Count - 1;
            while (i >= 0)
            {
                if (_stack[i].NavigationPageType == NavPageType.PlayQueue)
                {
                    _stack.RemoveAt(i);
                    // After each removal the scan restarts from the new end, so no play-queue
                    // entry is skipped.
                    i = _stack.Count - 1;
                }
                else
                    i--;
            }

            // The cursor lands on the last remaining entry, or -1 if every entry was a play-queue
            // page.
            _iterator = _stack.Count - 1;
        }
    }
}
