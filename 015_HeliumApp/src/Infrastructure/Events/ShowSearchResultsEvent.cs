namespace Helium.App.Infrastructure.Events
{
    public class ShowSearchResultsFromSearchEvent : BaseEvent
    {
        /// <summary>
        /// When false the search runs without being recorded in history.
        /// </summary>
        public bool AddToHistory { get; set; }
        public string SearchArg { get; set; }

        /// <summary>
        /// Tab Indexes as they are set in view:
        /// All = 0;Recent = 1;Track = 2;Album = 3;Artist = 4;Playlist = 5;File = 6;
        /// </summary>
        public int Tab { get; set; }
    }


    public class ShowSearchResultsEvent : BaseEvent
    {
        /// <summary>
        /// Search text to run; Tab picks the results tab using the same indexes.
        /// </summary>
        public string SearchArg { get; set; }

        /// <summary>
        /// Tab Indexes as they are set in view:
        /// All = 0;Recent = 1;Track = 2;Album = 3;Artist = 4;Playlist = 5;File = 6;
        /// </summary>
        public int Tab { get; set; }
    }

    public class ShowSearchResultsAdvancedEvent : BaseEvent
    {
        /// <summary>
        /// Search text for the advanced search; Tab uses the same indexes.
        /// </summary>
        public string SearchArg { get; set; }

        /// <summary>
        /// Tab Indexes as they are set in view:
        /// All = 0;Recent = 1;Track = 2;Album = 3;Artist = 4;Playlist = 5;File = 6;
        /// </summary>
        public int Tab { get; set; }
    }
}
