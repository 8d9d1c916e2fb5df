using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces
{
    /// <summary>
    /// Back and forward page history; Peek and Poke act on the current entry.
    /// </summary>
    public interface INavigationStack
    {
        NavigationArguments DefaultPage { get; }

        bool CanGoBack { get; }
        bool CanGoForward { get; }

        /// <summary>
        /// Adding a page pushes it as the new current entry.
        /// </summary>
        void Add(NavigationArguments arguments);

        /// <summary>
        /// Callers should check CanGoBack or CanGoForward before moving.
        /// </summary>
        NavigationArguments GoBack();
        NavigationArguments GoForward();

        /// <summary>
        /// Moves to the entry at the given position of the history (0 is the oldest).
        /// </summary>
        NavigationArguments GoToIndex(int index);

        // Return the current page without any other action
        NavigationArguments Peek { get; }

        // Return the number of items in the stack
        int Count { get; }

        // Remove stack entries that had a play queue id set (art,ale,atr,agr,alb,cal,col)
        void ClearPlayQueueEntries();

        // Set the last entry in the stack to the given argument if possible
        void Poke(NavigationArguments args);
    }
}
