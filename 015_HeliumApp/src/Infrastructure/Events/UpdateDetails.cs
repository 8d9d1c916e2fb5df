
namespace Helium.App.Infrastructure.Events
{
    public class ArtistUpdatedEvent : BaseEvent
    {
        /// <summary>
        /// Artist whose details changed.
        /// </summary>
        public int ArtistId { get; set; }
    }

    /// <summary>
    /// Fires when the artist-insights cache has finished rebuilding for the new
    /// (or currently-displayed) artist. Artist-related UserControls subscribe to
    /// this to swap in their widget-ready DTOs. If CurrentId has already moved
    /// on (rapid navigation), the event is not fired.
    /// </summary>
    public class ArtistInsightsLoadedEvent : BaseEvent
    {
        public int ArtistId { get; init; }
        /// <summary>
        /// When true, rebuild even if cached data exists.
        /// </summary>
        public bool ForceRebuild { get; init; }
    }

    /// <summary>
    /// For now used to update artist of the day album view
    /// </summary>
    public class ArtistCarouselChangedEvent : BaseEvent
    {
    }
}
