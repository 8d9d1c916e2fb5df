namespace Helium.App.Infrastructure.Events
{
    /// <summary>
    /// For now used in Artist of the Day to update immediately
    /// </summary>
    public class ArtistFavouriteChangedEvent : BaseEvent
    {
        /// <summary>
        /// Artist whose favourite flag changed; IsFavourite is the new state.
        /// </summary>
        public int ArtistId { get; set; }
        public bool IsFavourite { get; set; }
    }

    public class ArtistFavouriteChangedSoftEvent : BaseEvent
    {
        /// <summary>
        /// Same data as the event above under a separate type, so subscribers opt in to each
        /// independently.
        /// </summary>
        public int ArtistId { get; set; }
        public bool IsFavourite { get; set; }
    }

    public class TrackFavouriteChangedEvent : BaseEvent
    {
        /// <summary>
        /// Track identified by detail id; IsFavourite is the new state.
        /// </summary>
        public int DetailId { get; set; }
        public bool IsFavourite { get; set; }
    }
}
